/*
 * Popups that set their title from a given PopupType value.
 */
using PiecePuzzle.Structs;

namespace PiecePuzzle.UI.Popup
{
    public interface ITitleEditablePopup
    {
        public void SetTitle(PopupType popupType);
    }
}
