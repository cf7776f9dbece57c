/*
 * Names the two stage builder modes: editing the grid or editing pieces.
 */
namespace PiecePuzzle.StageBuild
{
    public enum StageEditMode
    {
        EditGrid,
        EditPiece
    }
}
