/*
 * Press outcomes: NotPressed, Pressed or WatchedVideo; NotPressed is the default.
 */
namespace PiecePuzzle.UI
{
    public enum ButtonPressType
    {
        NotPressed, Pressed, WatchedVideo
    }
}
