/*
 * Shows a result banner for another app from a list that arrives later through the promotion
 * manager's download event, and rewards coins for tapping it. PreInit must run to cache settings
 * and the ad info and to subscribe to that event. Icons are shown round-robin from a random
 * starting index. IsCanShow hides the banner until the list has arrived and while the stored reset
 * time is still in the future. Tapping stores a new reset time that many pacing minutes ahead,
 * grants and saves coins, moves the result screen on without an interstitial, then opens the
 * platform's link.
 */
using GarmeRen;
using PiecePuzzle.Data;
using PiecePuzzle.Sdb;
using PiecePuzzle.Structs;
using PiecePuzzle.Util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RenneVio.Patterns;
using RenneVio.Sdb;

namespace PiecePuzzle.UI
{
	public class MPRewardBanner : ResultBannerBase
	{
		[SerializeField] private Text _adFreeReward = null;
		[SerializeField] private Text _appNameText = null;
		[SerializeField] private Image _appIconImage = null;
		[SerializeField] private ResultScreen _resultScreen = null;
		private List<BannerIconModel> _bannerIconModelList;
		private BannerIconModel _currIconModel;
		private AdInfo _adInfo;
		private CommonSetting _commonSetting;
		private int _currIdx;

		public override void PreInit()
		{
			base.PreInit();
			_commonSetting = SdbManager.GetSdbOrNull<CommonSetting>();
			_adInfo = GameDataManager.adInfoCache;
			Singleton<CrossPromotionManager_new>.Instance.OnDownalodDoneBannerIconAction += OnPrepareMpFreeCoinRes;
		}

		private void OnPrepareMpFreeCoinRes(List<BannerIconModel> bannerIconModelList)
		{
			_bannerIconModelList = bannerIconModelList;
			// Random start index in [0, Count), so the first app shown differs between sessions.
			_currIdx = UnityEngine.Random.Range(0, _bannerIconModelList.Count);
		}

		public override void ShowResultBanner(Vector2 showLocalPosition, float delay)
		{
			_adFreeReward.text = GameUtil.ReplaceXX(I2.Loc.ScriptLocalization.coin, _commonSetting.mpClickReward);

			_currIconModel = _bannerIconModelList[_currIdx];
			_appIconImage.sprite = _currIconModel.appIcon;
			_appIconImage.SetNativeSize();
			_appNameText.text = _currIconModel.appName;

			// Advances with wrap-around: with 3 apps and index 2, app 2 is shown and the index
			// returns to 0.
			_currIdx++;
			if (_currIdx == _bannerIconModelList.Count)
			{
				_currIdx = 0;
			}

			base.ShowResultBanner(showLocalPosition, delay);
		}

		public override bool IsCanShow()
		{
			Debug.Log("ADINFO : " + _adInfo.resetMpCoinTime + ", NOW: " + DateTime.Now);
			// A reset time of 12:30 checked at 12:10 leaves +20 minutes, which is ≥ 0, so the
			// banner stays hidden until 12:30 has passed.
			if (DateTime.Parse(_adInfo.resetMpCoinTime) - DateTime.Now >= new TimeSpan(0, 0, 0, 0))
			{
				return false;
			}
			return _bannerIconModelList != null;
		}

		public override void OnPressedBanner()
		{
			// Stored with ToString and read back with DateTime.Parse, both in the current culture.
			_adInfo.resetMpCoinTime = DateTime.Now.AddMinutes(_commonSetting.mpCoinPacingMin).ToString();
			GameDataManager.Instance.SaveAdCache();

			var userInfo = GameDataManager.userInfoCache;
			userInfo.coin += _commonSetting.mpClickReward;
			GameDataManager.Instance.SaveUserCache();

			Singleton<CoinArea>.Instance.ChangeCoinValueWithParticle(userInfo.coin, transform.position, GoodsChangeType.CountUp);
			_resultScreen.willShowInter = false;
			_resultScreen.OnPrssedNextButton();

			// Other platforms get the coins but no link is opened.
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					Application.OpenURL(_currIconModel.andLink);
					break;
				case RuntimePlatform.IPhonePlayer:
					Application.OpenURL(_currIconModel.iosLink);
					break;
			}
		}
	}
}
