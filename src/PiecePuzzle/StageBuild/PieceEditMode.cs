/*
 * Editor modes for a piece: EditShape or EditColor.
 */
namespace PiecePuzzle.StageBuild
{
    public enum PieceEditMode
    {
        EditShape,
        EditColor
    }
}
