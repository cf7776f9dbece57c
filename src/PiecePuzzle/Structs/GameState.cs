/*
 * Game phases, from None and Tutorial through Playing, Result and Cleared.
 */
namespace PiecePuzzle.Structs
{
    public enum GameState
    {
        None, Tutorial, Playing, Result, Cleared
    }
}
