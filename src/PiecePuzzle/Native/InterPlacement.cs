/*
 * Interstitial placement choices: None or DefaultInterstitial.
 */
namespace PiecePuzzle.Native
{
    public enum InterPlacement
    {
        None,
        DefaultInterstitial
    }
}
