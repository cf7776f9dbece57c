/*
 * Splits sounds into two kinds: Bgm and SFX.
 */
namespace PiecePuzzle.Sound
{
    public enum SoundType
    {
        Bgm,
        SFX
    }
}
