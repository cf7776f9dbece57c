/*
 * Screens from Title through Ingame and Result; None is zero.
 */
namespace PiecePuzzle.Structs
{
    public enum ScreenType
    {
        None, Title, SelectLevel, SelectStage, SpecialNoti, Ingame, Result
    }
}
