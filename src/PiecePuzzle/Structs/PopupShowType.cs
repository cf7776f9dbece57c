/*
 * Popup show styles; None is the zero default value.
 */
namespace PiecePuzzle.Structs
{
    public enum PopupShowType
    {
        None, Common, ScaleUp, Updown
    }
}
