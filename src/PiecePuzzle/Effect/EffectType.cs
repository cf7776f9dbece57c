/*
 * ClearBlockLand is the only effect kind this enum defines.
 */
namespace PiecePuzzle.Effect
{
    public enum EffectType
    {
        ClearBlockLand
    }
}
