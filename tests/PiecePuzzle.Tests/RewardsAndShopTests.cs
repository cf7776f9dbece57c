// Special levels and collections, result screen, collection popup, shop, settings, remove ads, ranking and ads.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PiecePuzzle.Sdb;
using PiecePuzzle.Structs;
using PiecePuzzle.UI;
using PiecePuzzle.UI.Popup;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;
using Object = UnityEngine.Object;

namespace PiecePuzzle.Tests
{
    public class RewardsAndShopTests : GameTest
    {
        /// <summary>
        /// Product id of the ad-removal purchase. The shop test registers it as already paid so
        /// that Restore can find it.
        /// </summary>
        const string RemoveAd = "com.mp.thepiece.remove_ad";

        /// <summary>
        /// A banner counts as shown only when its CanvasGroup alpha is above 0.5, so every
        /// ResultBannerBase must carry a CanvasGroup. Class names are returned, and the tests
        /// compare them by name.
        /// </summary>
        static string[] ShownBanners => Object.FindObjectsOfType<ResultBannerBase>()
            .Where(b => b.GetComponent<CanvasGroup>().alpha > 0.5f).Select(b => b.GetType().Name).ToArray();

        /// <summary>
        /// Takes the first object of type T and reads activeSelf on the named child, so a parent
        /// being inactive does not change the result.
        /// </summary>
        static bool IsActive<T>(string child) where T : Component => Object.FindObjectOfType<T>().transform.Find(child).gameObject.activeSelf;

        [Fact]
        public void SpecialLevel_ClearAddsTheCollectionCompletesTheCategoryAndEndsTheStage()
        {
            // Level index 2 of stage 0 is the special level. Its button is named "Level3" because
            // button names are one-based.
            StartAt(0, 2);
            Run("press SelectStageScreen.OnPressedPlayButton", "wait 1", "press Level3.OnPressedLevelButton", "wait 0.5");
            // A special level first shows its notice screen, and the board only appears after the
            // wait below.
            Assert.Equal(ScreenType.SpecialNoti, Screen);
            Run("wait 3");
            Assert.Equal(ScreenType.Ingame, Screen);
            SolveLevel();
            Assert.Equal(new[] { PopupType.GetNewCollection }, Popups);
            Assert.Contains("GetCollectionPopup/collectionName: Rabbit", Run("show"));
            Assert.Contains(Object.FindObjectOfType<GetCollectionPopup>().GetComponentsInChildren<Image>(), i => i.sprite?.name == "Rabbit");
            Run("press GetCollectionPopup.OnPressedCloseButton", "wait 2");
            Assert.Equal(new[] { PopupType.CollectionCompletePopup }, Popups);
            Assert.Contains("categoryText: Animals", Run("show"));
            // a second tap during the closing animation is ignored
            Run("press CollectionCompletePopup.OnPressedCloseButton", "wait 0.1", "press CollectionCompletePopup.OnPressedCloseButton", "wait 2");
            Assert.Equal(ScreenType.Result, Screen);
            // The result screen counts 5 + 20 = 25 coins.
            Assert.Contains("ResultScreen/getCoinText: +25", Run("show"));
            // 100 start, plus the 25 shown on the result screen, plus a further 100 that is not
            // part of that text: 225 in all.
            Assert.Equal(100 + 5 + 20 + 100, User.coin);
            Assert.Contains("\"Animals\":[{\"name\":\"Rabbit\"", SavedUser.Replace("\\", ""));
            Run("press ResultScreen.OnPrssedNextButton", "wait 1.5");
            Assert.Equal(ScreenType.SelectStage, Screen);
            // Leaving the result of the stage's last level returns to the stage screen with the
            // stage-clear popup.
            Assert.Equal(new[] { PopupType.StageClearPopup }, Popups);
        }

        [Fact]
        public void ResultScreen_ShowsCoinsAndOneBannerInTurnThenAnInterstitialByTheInterval()
        {
            // Interstitials begin at the very first level and, in the first interval entry, come
            // every second clear. The first Next below shows none, and the second shows one.
            StartAt(0, 0, s => { s.interStartLevel = new StageLevel(0, 0); s.interIntervalStages[0].interval = 2; });
            OpenLevel(0, 0);
            SolveLevel();
            Assert.Equal(ScreenType.Result, Screen);
            Assert.Contains("ResultScreen/getCoinText: +5", Run("show"));
            // Result banners alternate: the first clear shows MPRewardBanner and the second shows
            // RewardVideoResultBanner.
            Assert.Equal(new[] { "MPRewardBanner" }, ShownBanners);
            Run("press ResultScreen.OnPrssedNextButton", "wait 3");
            Assert.Empty(IronSource.InterstitialsShown);
            Assert.Contains("LevelText: Level 2", Run("show"));
            SolveLevel();
            Assert.Equal(new[] { "RewardVideoResultBanner" }, ShownBanners);
            Run("press ResultScreen.OnPrssedNextButton", "wait 0.5");
            Assert.Single(IronSource.InterstitialsShown);
            // The level after level index 1 is the special level, so Next lands on its notice
            // screen.
            Assert.Equal(ScreenType.SpecialNoti, Screen);
        }

        [Fact]
        public void CollectionPopup_ShowsOwnedFramesUnlockedADetailGridAndShares()
        {
            // Rabbit is already owned in Animals from level (0, 2), which makes the collection
            // button show its notice marker until the collection is opened.
            StartAt(0, 0, s =>
            {
                s.defualtUserInfo.collectionDic = new Dictionary<string, List<CollectionStageData>>
                    { ["Animals"] = new List<CollectionStageData> { new CollectionStageData { name = "Rabbit", sl = new StageLevel(0, 2) } } };
                s.defualtUserInfo.collectionStartIdx = 0;
            });
            Assert.True(IsActive<CollectionButton>("notiObject"));
            var shown = Run("press SelectStageScreen.OnPressedCollectionButton", "wait 1", "show");
            Assert.Contains("categoryNameText: Animals", shown);
            Assert.Contains("categoryPageNumberText: 1/2", shown);
            Assert.False(IsActive<CollectionButton>("notiObject"));
            // Frame 0 is not owned, so pressing it opens nothing over the collection popup.
            Run("press Frame0#0.OnPressedCollectionFrame", "wait 1");
            Assert.Equal(new[] { PopupType.Collection }, Popups);
            Run("press Frame0#1.OnPressedCollectionFrame", "wait 1");
            // Only the first entry is checked: the detail popup is at Popups[0].
            Assert.Equal(PopupType.CollectionDetailPopup, Popups[0]);
            Assert.Contains("Rabbit", Run("show"));
            Assert.Equal(26, Object.FindObjectOfType<CollectionDetailPopup>().GetComponentsInChildren<PiecePuzzle.Grid.UITriGridCell>().Count(c => c.CellEnabled));
            Run("press CollectionDetailPopup.OnPressedShareButton", "wait 0.2");
            // Sharing writes a PNG file, and the file must exist on disk when it is handed to the
            // share call.
            Assert.EndsWith(".png", NativeShare.LastShared.Files.Single());
            Assert.True(File.Exists(NativeShare.LastShared.Files[0]));
            // Passing true moves the arrow forward, from page 1/2 to page 2/2.
            shown = Run("press CollectionDetailPopup.OnPressedCloseButton", "wait 1", "press CollectionScrollView.OnPressedArrowButton true", "wait 1", "show");
            Assert.Contains("categoryNameText: Forest", shown);
            Assert.Contains("categoryPageNumberText: 2/2", shown);
        }

        [Fact]
        public void Shop_ShowsPricesSellsThroughTheStoreGivesFreeCoinsAndRestores()
        {
            // With zero coins, the hint button opens the lack-of-coins shop. The pre-paid
            // remove-ad purchase is what Restore finds later.
            StartAt(0, 1, s => { s.defualtUserInfo.coin = 0; FakeStore.PaidPurchases.Add(RemoveAd); });
            OpenLevel(0, 1);
            var shown = Run("press IngameScreen.OnPressedHintButton", "wait 1", "show");
            Assert.Equal(new[] { PopupType.ShopLackPopup }, Popups);
            Assert.Contains("ShopPopup/titleText: Not Enough Coins", shown);
            // Carriage returns are removed so that the expected order, Remove Ads at $2.99 and
            // then 300 Coins at $0.99, matches on any line-ending style.
            Assert.Contains("productText: Remove Ads\nShopPopup/ShopCell(Clone)/buttonText: $2.99\nShopPopup/ShopCell(Clone)/productText: 300 Coins\n"
                + "ShopPopup/ShopCell(Clone)/buttonText: $0.99", shown.Replace("\r", ""));
            // Without PayForTests the store receives the buy request, but no coins are granted.
            Assert.Contains("store: buy com.mp.thepiece.coin_1", Run("press ShopCell#1.OnPressedCellButton"));
            Assert.Equal(0, User.coin);
            FakeStore.PayForTests = true;
            Run("press ShopCell#1.OnPressedCellButton", "press ShopFreeCoinButton.OnPressedCoinButton", "wait 2");
            Assert.Equal(new[] { "CoinReward" }, IronSource.RewardedVideosShown);
            // 300 from the coin pack plus 30 from the free-coin reward video.
            Assert.Equal(300 + 30, User.coin);
            Assert.Contains("coins: 330 (shown 330)", Run("show"));
            // After Restore the Remove Ads cell is gone from the shop and the user is marked
            // ad-free.
            Assert.DoesNotContain("Remove Ads", Run("press ShopPopup.OnPressedRestroeButton", "wait 0.5", "show"));
            Assert.True(User.isRemovedAd);
            // PayForTests is static and read by other tests, so it is switched back off here.
            FakeStore.PayForTests = false;
        }

        [Fact]
        public void Settings_TogglesSwitchSoundOffAndAreKeptAfterARestart()
        {
            Start();
            Assert.Contains("SettingPopup/versionText: Version " + Application.version, Run("press SelectStageScreen.OnPressedSettingButton", "wait 1", "show"));
            Run("press SettingPopup.OnChangedBgmToggle false", "press SettingPopup.OnChangedSoundToggle false");
            // Turning background music off stops the "Main" track, and that stop is the latest
            // audio event.
            Assert.Equal("stop Main", AudioSource.PlayedLog.Last());
            // Restarting reloads the saved user, so the switches below must come back off from
            // storage.
            Start();
            Assert.False(User.isBgmOn || User.isSfxOn);
            Run("press SelectStageScreen.OnPressedSettingButton", "wait 1");
            Assert.False(GameObject.Find("bgmToggle").GetComponent<Toggle>().isOn || GameObject.Find("sfxToggle").GetComponent<Toggle>().isOn);
            Run("press SettingPopup.OnPressedCloseButton", "wait 1");
            OpenLevel(0, 0);
            var first = Shapes[0].ShapeCellList[0].transform.position;
            // With both sounds off, touching and releasing a shape cell must play nothing.
            Run($"touch {first.x} {first.y}", "release");
            Assert.Empty(AudioSource.PlayedLog);
        }

        [Fact]
        public void RemoveAds_PaidPurchaseHidesTheButtonAndStopsAds()
        {
            // An interval of 1 would show an interstitial after every clear unless ads are
            // removed.
            StartAt(0, 0, s => { s.interStartLevel = new StageLevel(0, 0); s.interIntervalStages[0].interval = 1; });
            // Without PayForTests the purchase does not complete, and the button stays.
            Run("press SelectStageScreen.OnPressedRemoveAdsButton");
            Assert.True(IsActive<SelectStageScreen>("removeButton"));
            FakeStore.PayForTests = true;
            Run("press SelectStageScreen.OnPressedRemoveAdsButton");
            Assert.False(IsActive<SelectStageScreen>("removeButton"));
            // Once bought, the button can no longer be pressed.
            Assert.Contains("not interactable", Run("press SelectStageScreen.OnPressedRemoveAdsButton"));
            Assert.Contains("\"isRemovedAd\":true", SavedUser.Replace("\\", ""));
            OpenLevel(0, 0);
            SolveLevel();
            Assert.False(IronSource.BannerShown);
            Run("press ResultScreen.OnPrssedNextButton", "wait 1");
            Assert.Empty(IronSource.InterstitialsShown);
            FakeStore.PayForTests = false;
        }

        [Fact]
        public void Ranking_SignsInAndShowsTheClearStageLeaderboard()
        {
            Start();
            Assert.True(NPBinding.GameServices.LocalUser.IsAuthenticated);
            // Signing out forces the ranking button to sign in again. Both presses open the
            // clear_stage board, which gives the two entries asserted below.
            NPBinding.GameServices.LocalUser.SignOut(null);
            Run("press SelectStageScreen.OnPressedRankingButton", "wait 0.5", "press SelectStageScreen.OnPressedRankingButton");
            Assert.True(NPBinding.GameServices.LocalUser.IsAuthenticated);
            Assert.Equal(new[] { "clear_stage", "clear_stage" }, NPBinding.GameServices.ShownLeaderboards);
        }

        [Fact]
        public void Ads_BannerOnlyInPlayAndResultRewardVideoGivesCoins()
        {
            StartAt(0, 1);
            Assert.False(IronSource.BannerShown);
            OpenLevel(0, 1);
            // The banner appears only once a level is open.
            Assert.True(IronSource.BannerShown);
            // The reward adds 30 to the balance at once. The shown count stays at 100 and only
            // reaches 130 after the counting animation, about 2 seconds.
            Run("press CoinRewardAndTag.OnPressedCoinButton", "wait 0.3");
            Assert.Equal(100 + 30, User.coin);
            Assert.Contains("coins: 130 (shown 100)", Run("show"));
            Run("wait 2");
            Assert.Contains("coins: 130 (shown 130)", Run("show"));
            Assert.Contains("oneshot CoinCollect", AudioSource.PlayedLog);
            SolveLevel();
            Assert.Equal(ScreenType.Result, Screen);
            Assert.True(IronSource.BannerShown);
            // Back from the result screen goes to level selection, where the banner is hidden
            // again.
            Run("back", "wait 1");
            Assert.Equal(ScreenType.SelectLevel, Screen);
            Assert.False(IronSource.BannerShown);
        }
    }
}
