/*
 * Names the same five layers as CellLayer, in the same order.
 */
namespace PiecePuzzle.Structs
{
    public enum CellLayerEnum
    {
        Board, Shape, ShapeOnBoard, HintShape, PickingShape
    }
}
