/*
 * Ownership levels: NoHaveCategory, NoHaveCollection, or HaveAll.
 */
namespace PiecePuzzle.Data
{
    public enum CategoryHaveState
    {
        NoHaveCategory,
        NoHaveCollection,
        HaveAll
    }
}
