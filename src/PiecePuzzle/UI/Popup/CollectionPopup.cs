/*
 * Wraps the collection scroll view in a popup. Showing hides the banner ad and opens the scroll
 * view at the saved start index. It then resets that index to -1 and saves the user cache. Hiding
 * shows the banner again only when the current screen is Result or Ingame.
 */
using System.Collections;
using System.Collections.Generic;
using PiecePuzzle.Base;
using PiecePuzzle.Data;
using PiecePuzzle.Native;
using PiecePuzzle.Sdb;
using PiecePuzzle.Util;
using UnityEngine;
using RenneVio.Patterns;
using RenneVio.Sdb;

namespace PiecePuzzle.UI.Popup
{
    public class CollectionPopup : PopupBase
    {
        [SerializeField]
        private CollectionScrollView _scrollView = null;

        public override void PreInit()
        {
            base.PreInit();
            _scrollView.PreInit();
        }

        public override IEnumerator ShowPopup(bool isShowCoinArea)
        {
            Singleton<AdManager>.Instance.ShowBanner(false);

            var userInfo = GameDataManager.userInfoCache;
            _scrollView.Init(userInfo.collectionStartIdx);
            // Init clamps -1 to 0, so later openings without a new start index begin at the first
            // category.
            userInfo.collectionStartIdx = -1;
            GameDataManager.Instance.SaveUserCache();

            yield return base.ShowPopup(isShowCoinArea);
        }

        public override IEnumerator HidePopup()
        {
            var currScreenType = Singleton<GameScreenManager>.Instance.CurrScreenType;
            if(currScreenType == Structs.ScreenType.Result || currScreenType == Structs.ScreenType.Ingame)
            {
                Singleton<AdManager>.Instance.ShowBanner(true);
            }
            yield return base.HidePopup();
        }
    }
}
