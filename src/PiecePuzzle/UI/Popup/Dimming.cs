/*
 * Screen dimming layer used with popups. It starts hidden, moves to the last sibling when shown
 * and to the first sibling when hidden. A press on it calls PopupManager.PopHidePopup(false).
 */
using PiecePuzzle.Data;
using PiecePuzzle.Native;
using PiecePuzzle.Structs;

using UnityEngine;
using RenneVio.Patterns;

namespace PiecePuzzle.UI.Popup
{
    public class Dimming : CanvasRootObject, IManagedObject
    {
        public override void PreInit()
        {
            base.PreInit();
            SetActiveCanvasGroup(false, 0f);
        }

        public void Release()
        {

        }

        public void ShowDimming()
        {
            // The last sibling draws above earlier siblings in the UI hierarchy, so the dim covers
            // everything already under the same parent.
            transform.SetAsLastSibling();
            SetActiveCanvasGroup(true, 0.1f);
        }
        public void HideDimming()
        {
            transform.SetAsFirstSibling();

            SetActiveCanvasGroup(false, 0f);
        }

        public void OnPressedDimming()
        {
            Singleton<PopupManager>.Instance.PopHidePopup(false);
        }
    }
}
