/*
 * Contract for shapes notified when a pointer presses at a 2D point.
 */
using UnityEngine;

namespace PiecePuzzle.Logic
{
    public interface IPointerDownShape
    {
        void OnPointerDown(Vector2 point);
    }
}
