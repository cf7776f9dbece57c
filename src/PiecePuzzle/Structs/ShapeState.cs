/*
 * A shape is either Landed or Dragging; Landed is the default.
 */
namespace PiecePuzzle.Structs
{
    public enum ShapeState
    {
        Landed, Dragging
    }
}
