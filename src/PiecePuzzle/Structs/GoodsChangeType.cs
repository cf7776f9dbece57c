/*
 * Two change styles for goods: CountUp and OncePunchScale.
 */
namespace PiecePuzzle.Structs
{
    public enum GoodsChangeType
    {
        CountUp, OncePunchScale
    }
}
