/*
 * Popup hide styles, mirroring PopupShowType with ScaleDown in place of ScaleUp.
 */
namespace PiecePuzzle.Structs
{
    public enum PopupHideType
    {
        None, Common, ScaleDown, Updown
    }
}
