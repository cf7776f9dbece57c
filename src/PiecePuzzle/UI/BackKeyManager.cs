/*
 * Routes the Escape key, which is how Unity reports the Android back key, once PreInit has run. A
 * press goes to the popup manager when its popup stack is not empty, and otherwise to the current
 * screen through GameScreenManager.
 */
using PiecePuzzle.Base;
using PiecePuzzle.UI.Popup;
using UnityEngine;
using RenneVio.Patterns;

namespace PiecePuzzle.UI
{
    /// <summary>
    /// 안드로이드 백키: 열린 팝업이 있으면 팝업에, 없으면 현재 화면에 전달
    /// </summary>
    public class BackKeyManager : Singleton<BackKeyManager>, IPreInit
    {
        private bool _isInit = false;

        public void PreInit()
        {
            _isInit = true;
        }

        private void Update()
        {
            if (!_isInit || !Input.GetKeyDown(KeyCode.Escape))
            {
                return;
            }

            var popupManager = Singleton<PopupManager>.Instance;
            if (popupManager.PopupStack.Count > 0)
            {
                popupManager.OnPressedBackKey();
                return;
            }

            Singleton<GameScreenManager>.Instance.OnPressedBackKey();
        }
    }
}
