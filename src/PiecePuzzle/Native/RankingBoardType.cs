/*
 * Two ranking board kinds: clearStage and showAll.
 */
namespace PiecePuzzle.Native
{
    public enum RankingBoardType
    {
        clearStage,
        showAll
    }
}
