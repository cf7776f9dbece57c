// Stand-in for ironSource's IronSourceEvents: the static events the game subscribes to, raised by the IronSource stand-in.
using System;

public static class IronSourceEvents
{
    public static event Action onInterstitialAdClosedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onBannerAdLoadedEvent;

    /// <summary>
    /// The IronSource stub raises these, where the SDK's native ad callbacks would; with no
    /// subscriber nothing happens.
    /// </summary>
    internal static void RaiseInterstitialAdClosed() => onInterstitialAdClosedEvent?.Invoke();
    internal static void RaiseRewardedVideoAdClosed() => onRewardedVideoAdClosedEvent?.Invoke();
    internal static void RaiseRewardedVideoAvailabilityChanged(bool available) => onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
    internal static void RaiseRewardedVideoAdRewarded(IronSourcePlacement placement) => onRewardedVideoAdRewardedEvent?.Invoke(placement);
    internal static void RaiseBannerAdLoaded() => onBannerAdLoadedEvent?.Invoke();

    internal static void Reset()
    {
        onInterstitialAdClosedEvent = null;
        onRewardedVideoAdClosedEvent = null;
        onRewardedVideoAvailabilityChangedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onBannerAdLoadedEvent = null;
    }
}
