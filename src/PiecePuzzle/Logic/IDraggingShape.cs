/*
 * Contract for shapes notified of drag movement at a 2D point.
 */
using UnityEngine;

namespace PiecePuzzle.Logic
{
    public interface IDraggingShape
    {
        void OnDragging(Vector2 point);
    }
}
