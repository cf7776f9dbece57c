/*
 * Z offsets that step down 0.01 per layer, from Board at 0 to PickingShape at -0.04.
 */
namespace PiecePuzzle.Structs
{
    public static class CellLayer
    {
        public const float Board = 0f;
        public const float Shape = Board - 0.01f;
        public const float ShapeOnBoard = Board - 0.02f;
        public const float HintShape = Board - 0.03f;
        public const float PickingShape = Board - 0.04f;
    }
}
