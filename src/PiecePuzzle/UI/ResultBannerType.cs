/*
 * Three result banners: MpFreeCoin, AdFreeCoin and RemoveAds.
 */
namespace PiecePuzzle.UI
{
    public enum ResultBannerType
    {
        MpFreeCoin,
        AdFreeCoin,
        RemoveAds
    }
}
