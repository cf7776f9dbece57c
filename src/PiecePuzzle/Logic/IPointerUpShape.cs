/*
 * Contract for shapes notified on pointer release; no position is passed.
 */
namespace PiecePuzzle.Logic
{
    public interface IPointerUpShape
    {
        void OnPointerUp();
    }
}
