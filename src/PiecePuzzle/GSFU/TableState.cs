/*
 * Selects which table is meant: StageInfo or SpecialStageInfo.
 */
namespace PiecePuzzle.GSFU
{
    public enum TableState
    {
        StageInfo,
        SpecialStageInfo
    }
}
