/*
 * Two reward placements: CoinReward and CoinRewardx2.
 */
namespace PiecePuzzle.Native
{
    public enum RewardPlacement
    {
        CoinReward,
        CoinRewardx2,
    }
}
