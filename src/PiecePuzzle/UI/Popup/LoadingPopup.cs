/*
 * Loading popup that adds nothing to the base popup behaviour.
 */
using PiecePuzzle.Base;

namespace PiecePuzzle.UI.Popup
{
    public class LoadingPopup: PopupBase
    {
        
    }
}
