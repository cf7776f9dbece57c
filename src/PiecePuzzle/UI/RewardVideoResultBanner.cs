/*
 * Result banner offering a coin reward video; it is offered only when the ad manager is
 * initialised, the CoinReward placement is not capped and a video is ready. Pressing guards
 * against double taps through the result screen's press state, then both video callbacks mark the
 * video as watched, skip the interstitial and advance the result screen.
 */
using PiecePuzzle.Native;
using PiecePuzzle.Sdb;
using UnityEngine;
using UnityEngine.UI;
using RenneVio.Patterns;
using RenneVio.Sdb;

namespace PiecePuzzle.UI
{
	public class RewardVideoResultBanner : ResultBannerBase
	{
		[SerializeField] private Text _adFreeReward = null;
		[SerializeField] private ResultScreen _resultScreen = null;

		private CommonSetting _commonSetting;

		public override void PreInit()
		{
			base.PreInit();
			_commonSetting = SdbManager.GetSdbOrNull<CommonSetting>();
		}

		public override void ShowResultBanner(Vector2 showLocalPosition, float delay)
		{
			// Shows the reward amount as a plain number.
			_adFreeReward.text = _commonSetting.adReward.ToString();
			base.ShowResultBanner(showLocalPosition, delay);
		}

		public override bool IsCanShow()
		{
			return Singleton<AdManager>.Instance.IsInit && !Singleton<AdManager>.Instance.IsCapped(RewardPlacement.CoinReward) &&
										Singleton<AdManager>.Instance.IsRewardedVideoReady(RewardPlacement.CoinReward);
		}

		public override void OnPressedBanner()
		{
			// A second tap while a video request is pending is ignored.
			if (_resultScreen.pressedButtonType == ButtonPressType.Pressed)
			{
				return;
			}

			_resultScreen.pressedButtonType = ButtonPressType.Pressed;
			// Both callbacks do the same thing, so the screen moves on whichever callback is
			// invoked.
			Singleton<AdManager>.Instance.ShowRewardVideo(RewardPlacement.CoinReward, () =>
			{
				_resultScreen.pressedButtonType = ButtonPressType.WatchedVideo;
				_resultScreen.willShowInter = false;
				_resultScreen.OnPrssedNextButton();
			}, () =>
			{
				_resultScreen.pressedButtonType = ButtonPressType.WatchedVideo;
				_resultScreen.willShowInter = false;
				_resultScreen.OnPrssedNextButton();
			});
		}
	}
}
