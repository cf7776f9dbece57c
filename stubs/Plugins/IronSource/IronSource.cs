// Stand-in for the ironSource ad SDK (legacy API): records what the game asks and raises the events it listens to; nothing is capped.
using System;
using System.Collections.Generic;

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    // what was asked (read by the host and tests)
    public static readonly List<string> AdUnits = new List<string>();
    public static bool BannerLoaded { get; private set; }
    public static bool BannerShown { get; private set; }
    public static bool InterstitialLoaded { get; private set; }
    public static readonly List<string> InterstitialsShown = new List<string>();
    public static readonly List<string> RewardedVideosShown = new List<string>();

    internal static void Reset()
    {
        AdUnits.Clear();
        BannerLoaded = BannerShown = InterstitialLoaded = false;
        InterstitialsShown.Clear();
        RewardedVideosShown.Clear();
    }

    /// <summary>
    /// The app key is ignored here, while the ironSource SDK uses it to initialize.
    /// </summary>
    public void init(string appKey, params string[] adUnits)
    {
        AdUnits.AddRange(adUnits);
        if (isRewardedVideoAvailable())
            PluginStandIns.NextFrame(() => IronSourceEvents.RaiseRewardedVideoAvailabilityChanged(true));
    }

    /// <summary>
    /// Empty here. The SDK's validateIntegration writes an integration report to the device log.
    /// </summary>
    public void validateIntegration() { }

    public void setAdaptersDebug(bool enabled) { }

    public void shouldTrackNetworkState(bool track) { }

    public void onApplicationPause(bool isPaused) { }

    // a loaded banner shows itself, as the SDK does
    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        if (!AdUnits.Contains(IronSourceAdUnits.BANNER)) return;
        PluginStandIns.NextFrame(() =>
        {
            BannerLoaded = true;
            BannerShown = true;
            IronSourceEvents.RaiseBannerAdLoaded();
        });
    }

    public void displayBanner()
    {
        if (BannerLoaded) BannerShown = true;
    }

    public void hideBanner() => BannerShown = false;

    /// <summary>
    /// Ready at once, with no event. The SDK loads in the background and then raises a ready or
    /// load-failed event.
    /// </summary>
    public void loadInterstitial() => InterstitialLoaded = AdUnits.Contains(IronSourceAdUnits.INTERSTITIAL);

    public bool isInterstitialReady() => InterstitialLoaded;

    public void showInterstitial(string placementName)
    {
        if (!InterstitialLoaded) return;
        InterstitialLoaded = false;
        InterstitialsShown.Add(placementName);
        PluginStandIns.NextFrame(IronSourceEvents.RaiseInterstitialAdClosed);
    }

    public bool isInterstitialPlacementCapped(string placementName) => false;

    public bool isRewardedVideoAvailable() => AdUnits.Contains(IronSourceAdUnits.REWARDED_VIDEO);

    public void showRewardedVideo(string placementName)
    {
        if (!isRewardedVideoAvailable()) return;
        RewardedVideosShown.Add(placementName);
        PluginStandIns.NextFrame(() =>
        {
            IronSourceEvents.RaiseRewardedVideoAdRewarded(new IronSourcePlacement(placementName));
            IronSourceEvents.RaiseRewardedVideoAdClosed();
        });
    }

    public bool isRewardedVideoPlacementCapped(string placementName) => false;
}

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
    public const string BANNER = "banner";
}

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize();
}

public enum IronSourceBannerPosition
{
    BOTTOM
}

public class IronSourcePlacement
{
    private readonly string _name;

    public IronSourcePlacement(string name) => _name = name;

    public string getPlacementName() => _name;

    public override string ToString() => _name;
}
