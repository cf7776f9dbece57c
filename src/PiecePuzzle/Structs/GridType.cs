/*
 * Lists the two grid layouts, Triangle and Diamond.
 */
namespace PiecePuzzle.Structs
{
    public enum GridType
    {
        Triangle,
        Diamond
    }
}
