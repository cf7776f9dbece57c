/*
 * States for a level button: Cleared, Challenging, Locked, NotUsed, Side.
 */
namespace PiecePuzzle.Structs
{
    public enum LevelButtonState
    {
        Cleared, Challenging, Locked, NotUsed, Side
    }
}
