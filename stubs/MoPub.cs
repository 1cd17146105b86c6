// Stand-in for the MoPub ads SDK. Banners and interstitials are only printed. A rewarded video is
// ready once requested; showing it plays nothing, completes at once and raises the reward event.
using System;
using System.Collections.Generic;

public static class MoPubManager
{
    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;

    internal static void Loaded(string adUnitId)
    {
        if (OnRewardedVideoLoadedEvent != null) OnRewardedVideoLoadedEvent(adUnitId);
    }

    internal static void Rewarded(string adUnitId)
    {
        // The reward label is always empty and the amount always 1, not what the SDK reports.
        if (OnRewardedVideoReceivedRewardEvent != null) OnRewardedVideoReceivedRewardEvent(adUnitId, "", 1);
    }

    internal static void Clear()
    {
        OnRewardedVideoLoadedEvent = null;
        OnRewardedVideoReceivedRewardEvent = null;
    }
}

public static class MoPubAndroid
{
    static HashSet<string> ready = new HashSet<string>();

    public static class PartnerApi
    {
        public static void GrantConsent() { Console.WriteLine("[mopub] consent granted"); }
    }

    public static void RequestRewardedVideo(string adUnitId)
    {
        ready.Add(adUnitId);
        // Fires the loaded event at once, inside this call; the SDK raises it later, after a
        // network load.
        MoPubManager.Loaded(adUnitId);
    }

    public static bool HasRewardedVideo(string adUnitId) { return ready.Contains(adUnitId); }

    public static void ShowRewardedVideo(string adUnitId, string customData = null)
    {
        if (!ready.Remove(adUnitId))
        {
            Console.WriteLine("[mopub] no rewarded video ready for " + adUnitId);
            return;
        }
        Console.WriteLine("[mopub] rewarded video shown");
        MoPubManager.Rewarded(adUnitId);
    }

    public static void ShowInterstitialAd(string adUnitId) { Console.WriteLine("[mopub] interstitial shown"); }

    public static void ShowBanner(string adUnitId, bool shouldShow)
    {
        Console.WriteLine(shouldShow ? "[mopub] banner shown" : "[mopub] banner hidden");
    }

    internal static void Clear()
    {
        ready.Clear();
        MoPubManager.Clear();
    }
}
