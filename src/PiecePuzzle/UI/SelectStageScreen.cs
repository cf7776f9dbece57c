/*
 * Runs the stage-selection screen. PreInit prepares the stage scroll view, shows the remove-ads
 * button only while ads are not removed, and subscribes to remove-ad purchases. Each time the
 * screen shows, it hides the banner, refreshes the collection notification and re-centres the
 * scroll view on the player's last reached stage. The play button writes the centred stage into
 * GlobalValue.selectSL and moves to level selection. The other buttons open popups, show the
 * ranking board or start a purchase.
 */
using PiecePuzzle.Base;
using PiecePuzzle.Data;
using PiecePuzzle.Native;
using PiecePuzzle.Structs;
using PiecePuzzle.UI.Popup;
using PiecePuzzle.Util;
using UnityEngine;
using UnityEngine.UI;
using RenneVio.Extensions.Unity;
using RenneVio.Patterns;
using RenneVio.Util;

namespace PiecePuzzle.UI
{
    public class SelectStageScreen : ScreenBase
    {
        [SerializeField] private StageScrollView _stageScrollView;
        [SerializeField] private CollectionButton _collectionButton;
        [SerializeField]
        private GameObject removeButton;
        public override void PreInit()
        {
            base.PreInit();
            _stageScrollView.PreInit();
            removeButton.SetActive(!GameDataManager.userInfoCache.isRemovedAd);
            // OnBuyedRemoveAd then runs when a remove-ad purchase completes, which hides the
            // button and persists the flag.
            MP.Native.BillingManager.Instance.BillingListener.OnBuyedRemoveAd += OnBuyedRemoveAd;
        }

        public override void ShowWill()
        {
            base.ShowWill();

            Singleton<Native.AdManager>.Instance.ShowBanner(false);

            // The notification badge is lit whenever collectionStartIdx is anything other than -1.
            _collectionButton.SetNoti(GameDataManager.userInfoCache.collectionStartIdx != -1);

            _stageScrollView.InitStageScrollView(GameDataManager.userInfoCache.lastStageLevel.stageIdx);
        }

        public override void OnPressedBackKey()
        {
            // On this screen the back key quits the application rather than navigating.
            Application.Quit();
        }

        //총 시작 stage 버튼
        public void OnPressedPlayButton()
        {
            // IsCanPlay is false for a locked stage or the trailing coming-soon page.
            if (!_stageScrollView.IsCanPlay) return;

            // Test mode skips the progress check below, so any unlocked-or-not page can be opened.
            if (GlobalValue.isTestMode)
            {
                GlobalValue.selectSL.stageIdx = _stageScrollView.CurrStageIdx;
                Singleton<GameScreenManager>.Instance.ChangeScreen(ScreenType.SelectLevel, 0.1f);
                return;
            }

            // A stage past the last one the player reached is refused without any feedback.
            if (GameDataManager.userInfoCache.lastStageLevel.stageIdx < _stageScrollView.CurrStageIdx)
            {
                return;
            }

            GlobalValue.selectSL.stageIdx = _stageScrollView.CurrStageIdx;
            Singleton<GameScreenManager>.Instance.ChangeScreen(ScreenType.SelectLevel, 0.1f);
        }

        public void OnPressedCollectionButton()
        {
            Singleton<PopupManager>.Instance.ShowPopup(PopupType.Collection);
            // The badge is re-evaluated right after the collection popup is opened.
            _collectionButton.SetNoti(GameDataManager.userInfoCache.collectionStartIdx != -1);
        }

        public void OnPressedShopButton()
        {
            Singleton<PopupManager>.Instance.ShowPopup(PopupType.ShopPopup, false, true);
        }

        public void OnPressedRankingButton()
        {
            GameServiceManager.Instance.ShowHighScoreRanking(RankingBoardType.clearStage);
        }

        public void OnPressedSettingButton()
        {
            Singleton<PopupManager>.Instance.ShowPopup(PopupType.SettingPopup);
        }

        public void OnPressedRemoveAdsButton()
        {
            // The first product id returned for the "remove" keyword among non-consumables is the
            // one bought.
            var productIDs = MP.Native.BillingManager.Instance.GetProductIdsByKeywords(UnityEngine.Purchasing.ProductType.NonConsumable, "remove");
            MP.Native.BillingManager.Instance.BuyItem(productIDs[0], UnityEngine.Purchasing.ProductType.NonConsumable);
        }

        public void OnBuyedRemoveAd()
        {
            Debug.Log($" ON BUYED REMOVE AD!");
            // The button is hidden even when the flag was already set. The cache is saved only
            // when the flag actually changes.
            removeButton.SetActive(false);
            if (GameDataManager.userInfoCache.isRemovedAd) return;
            GameDataManager.userInfoCache.isRemovedAd = true;
            GameDataManager.Instance.SaveUserCache();
        }
    }
}
