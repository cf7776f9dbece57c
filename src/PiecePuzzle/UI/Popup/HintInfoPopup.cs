/*
 * Explains hints. After its hide animation completes, it spends a hint through IngameController,
 * but only if the game is still in the Playing state.
 */
using System.Collections;
using PiecePuzzle.Base;
using PiecePuzzle.Logic;
using PiecePuzzle.Structs;
using RenneVio.Patterns;

namespace PiecePuzzle.UI.Popup
{
    public class HintInfoPopup : PopupBase
    {
        public override IEnumerator HidePopup()
        {
            yield return base.HidePopup();
            if (Singleton<IngameController>.Instance.GetCurrState() == GameState.Playing)
            {
                Singleton<IngameController>.Instance.UseHint();
            }
        }
    }
}
