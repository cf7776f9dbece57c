/*
 * Lists fourteen sound effects. Their values follow declaration order from BlockGrab at zero, so
 * inserting a member shifts every later value.
 */
namespace PiecePuzzle.Sound
{
    public enum EffectSound
    {
        BlockGrab,
        BlockPutOn,
        BlockWrong,
        BoardComplete,
        GameResult,
        CoinCollect,
        ButtonClick,
        Hint,
        CollectionGet,
        StageClear,
        CollectionComplete,
        SpecialNoti,
        SpecialNoti2,
        ScrollBlocks
    }
}
