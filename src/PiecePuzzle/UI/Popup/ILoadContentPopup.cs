/*
 * Popups expose an enumerator that callers iterate to wait for their content.
 */
using System.Collections;

namespace PiecePuzzle.UI.Popup
{
    public interface ILoadContentPopup
    {
        public IEnumerator WaitforContent();
    }
}
