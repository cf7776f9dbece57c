/*
 * Stage colors, with None as the zero default value.
 */
namespace PiecePuzzle.Structs
{
    public enum StageColorType
    {
        None, Yellow, Blue, Red, Purple
    }
}
