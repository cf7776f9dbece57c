/*
 * Keeps a reward-video coin button and its cover images in step with whether a coin video can be
 * offered. PreInit must be called to subscribe to the ad listener's availability event; until that
 * event fires, the cached availability stays false and the button stays disabled. Every path,
 * including both ShowRewardVideo callbacks, goes through SetEnableByAvailable, which also checks
 * the placement cap.
 */
using PiecePuzzle.Base;
using PiecePuzzle.Native;
using PiecePuzzle.Sdb;
using UnityEngine;
using UnityEngine.UI;
using RenneVio.Patterns;
using RenneVio.Sdb;

namespace PiecePuzzle.UI
{
	public class CoinRewardAndTag : MonoBehaviour, IPreInit
	{
		[SerializeField] private Image[] _coverImages = null;
		[SerializeField] private Button _rewardButton = null;

		private bool _isAvailableVideo;

		public void PreInit()
		{
			Singleton<AdManager>.Instance.adListener.OnChangedRewardAvailablity += OnChangedRewardAvailablity;
		}

		public void InitFreeCoinButton()
		{
			SetEnableByAvailable(_isAvailableVideo);
		}

		/// <summary>
		/// Both callbacks re-apply the state, so a cap reached by this view disables the button.
		/// </summary>
		public void OnPressedCoinButton()
		{
			Singleton<AdManager>.Instance.ShowRewardVideo(RewardPlacement.CoinReward, () =>
			{
				SetEnableByAvailable(_isAvailableVideo);
			}, () =>
			{
				SetEnableByAvailable(_isAvailableVideo);
			});
		}

		private void OnChangedRewardAvailablity(bool isAvailable)
		{
			_isAvailableVideo = isAvailable;
			SetEnableByAvailable(_isAvailableVideo);
		}


		/// <summary>
		/// Enabled only when a video is available and the CoinReward placement is not capped;
		/// either condition failing disables it.
		/// </summary>
		private void SetEnableByAvailable(bool isAvailable)
		{
			if (isAvailable && !Singleton<AdManager>.Instance.IsCapped(RewardPlacement.CoinReward))
			{
				EnableButton(true);
			}
			else
			{
				EnableButton(false);
			}
		}

		public void EnableButton(bool isEnable)
		{
			_rewardButton.interactable = isEnable;
			foreach (Image coverImage in _coverImages)
			{
				// Enabled means fully transparent covers; disabled darkens them with 70% black.
				coverImage.color = isEnable ? new Color(0, 0, 0, 0) : new Color(0, 0, 0, 0.7f);
			}
		}
	}

}
