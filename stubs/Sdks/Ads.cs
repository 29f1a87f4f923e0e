// Stand-in for the MoPub and Presage ad networks (an ad service; not rebuilt): the SDK
// initialises, loads an ad when one is requested (answering a moment later, as a network does),
// and raises the events a real network raises when one is shown, in their order: a rewarded
// video shown, reward, closed; an interstitial shown, dismissed. noFill makes every load fail,
// closeVideoBeforeReward stands for a user who closes a video before its end, and clickNextAd
// for a user who taps the next interstitial or rewarded video while it shows. gdprApplicable
// stands for a user in a region where GDPR applies: consent then stays unknown until granted.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoPubBase
{
    public class Consent
    {
        public enum Status { Unknown, Denied, DoNotTrack, PotentialWhitelist, Consented }
    }

    public enum AdPosition { TopLeft, TopCenter, TopRight, Centered, BottomLeft, BottomCenter, BottomRight }

    public class RewardedNetwork
    {
        public readonly string name;
        RewardedNetwork(string name) { this.name = name; }
        public static readonly RewardedNetwork AdColony = new RewardedNetwork("AdColony"), Facebook = new RewardedNetwork("Facebook"),
            Unity = new RewardedNetwork("Unity"), AdMob = new RewardedNetwork("AdMob"), AppLovin = new RewardedNetwork("AppLovin"),
            Chartboost = new RewardedNetwork("Chartboost"), IronSource = new RewardedNetwork("IronSource"), Tapjoy = new RewardedNetwork("Tapjoy"),
            Vungle = new RewardedNetwork("Vungle");
    }

    public class AdvancedBidder
    {
        public readonly string name;
        AdvancedBidder(string name) { this.name = name; }
        public static readonly AdvancedBidder Facebook = new AdvancedBidder("Facebook");
    }

    public class SdkConfiguration
    {
        public string AdUnitId;
        public RewardedNetwork[] NetworksToInit;
        public AdvancedBidder[] AdvancedBidders;
    }
}

public static class MoPubManager
{
    public static event Action<string> OnSdkInitializedEvent;
    public static event Action<MoPubBase.Consent.Status, MoPubBase.Consent.Status, bool> OnConsentStatusChangedEvent;
    public static event Action OnConsentDialogLoadedEvent;
    public static event Action<string> OnConsentDialogFailedEvent;
    public static event Action OnConsentDialogShownEvent;
    public static event Action<string, float> OnAdLoadedEvent;
    public static event Action<string, string> OnAdFailedEvent;
    public static event Action<string> OnAdClickedEvent, OnAdExpandedEvent, OnAdCollapsedEvent;
    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnInterstitialShownEvent, OnInterstitialClickedEvent, OnInterstitialDismissedEvent, OnInterstitialExpiredEvent;
    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string, string> OnRewardedVideoFailedEvent;
    public static event Action<string> OnRewardedVideoExpiredEvent, OnRewardedVideoShownEvent, OnRewardedVideoClickedEvent;
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent, OnRewardedVideoLeavingApplicationEvent;

    internal static void SdkInitialized(string id) { OnSdkInitializedEvent?.Invoke(id); }
    internal static void AdLoaded(string id) { OnAdLoadedEvent?.Invoke(id, 50f); }
    internal static void InterstitialLoaded(string id) { OnInterstitialLoadedEvent?.Invoke(id); }
    internal static void InterstitialFailed(string id) { OnInterstitialFailedEvent?.Invoke(id, "NO_FILL"); }
    internal static void InterstitialShown(string id) { OnInterstitialShownEvent?.Invoke(id); }
    internal static void InterstitialClicked(string id) { OnInterstitialClickedEvent?.Invoke(id); }
    internal static void InterstitialDismissed(string id) { OnInterstitialDismissedEvent?.Invoke(id); }
    internal static void RewardedLoaded(string id) { OnRewardedVideoLoadedEvent?.Invoke(id); }
    internal static void RewardedFailed(string id) { OnRewardedVideoFailedEvent?.Invoke(id, "NO_FILL"); }
    internal static void RewardedShown(string id) { OnRewardedVideoShownEvent?.Invoke(id); }
    internal static void RewardedClicked(string id) { OnRewardedVideoClickedEvent?.Invoke(id); }
    internal static void RewardedReward(string id) { OnRewardedVideoReceivedRewardEvent?.Invoke(id, "coins", 1f); }
    internal static void RewardedClosed(string id) { OnRewardedVideoClosedEvent?.Invoke(id); }
}

public static class MoPubAndroid
{
    /// <summary>Seconds of game time the network takes to answer a request or play an ad.</summary>
    public static float answerDelay = 0.5f;
    /// <summary>The network has no ad to serve: every load fails.</summary>
    public static bool noFill;
    /// <summary>The user closes the next rewarded videos before their end, so no reward is raised.</summary>
    public static bool closeVideoBeforeReward;
    /// <summary>The user taps the next interstitial or rewarded video that shows.</summary>
    public static bool clickNextAd;
    /// <summary>The user is in a region where GDPR applies.</summary>
    public static bool gdprApplicable;
    static bool consentGranted;
    public static readonly List<string> banners = new List<string>();
    public static int interstitialsShown, rewardedShown;
    static bool interstitialLoaded, rewardedLoaded;

    public static class PartnerApi
    {
        public static void GrantConsent() { consentGranted = true; Debug.Log("Ad stand-in: consent granted"); }
    }

    public static bool CanCollectPersonalInfo { get { return consentGranted || !gdprApplicable; } }
    public static MoPubBase.Consent.Status CurrentConsentStatus { get { return consentGranted ? MoPubBase.Consent.Status.Consented : MoPubBase.Consent.Status.Unknown; } }
    public static bool ShouldShowConsentDialog { get { return gdprApplicable && !consentGranted; } }
    public static bool? IsGdprApplicable { get { return gdprApplicable; } }

    public static void InitializeSdk(MoPubBase.SdkConfiguration config)
    {
        Debug.Log("Ad stand-in: SDK initialising for " + config.AdUnitId);
        Engine.Schedule(answerDelay, () => MoPubManager.SdkInitialized(config.AdUnitId));
    }

    public static void LoadBannerPluginsForAdUnits(string[] ids) { }
    public static void LoadInterstitialPluginsForAdUnits(string[] ids) { }
    public static void LoadRewardedVideoPluginsForAdUnits(string[] ids) { }

    public static void CreateBanner(string id, MoPubBase.AdPosition position)
    {
        banners.Add(id);
        Debug.Log("Ad stand-in: banner shown at " + position);
        Engine.Schedule(answerDelay, () => MoPubManager.AdLoaded(id));
    }

    public static void DestroyBanner(string id)
    {
        banners.Remove(id);
        Debug.Log("Ad stand-in: banner destroyed");
    }

    public static void RequestInterstitialAd(string id)
    {
        Engine.Schedule(answerDelay, () =>
        {
            interstitialLoaded = !noFill;
            if (noFill) MoPubManager.InterstitialFailed(id); else MoPubManager.InterstitialLoaded(id);
        });
    }

    public static void ShowInterstitialAd(string id)
    {
        if (!interstitialLoaded) return;
        interstitialLoaded = false;
        interstitialsShown++;
        Debug.Log("Ad stand-in: interstitial shown");
        MoPubManager.InterstitialShown(id);
        if (TakeClick()) MoPubManager.InterstitialClicked(id);
        Engine.Schedule(answerDelay, () => { Debug.Log("Ad stand-in: interstitial dismissed"); MoPubManager.InterstitialDismissed(id); });
    }

    static bool TakeClick()
    {
        if (!clickNextAd) return false;
        clickNextAd = false;
        Debug.Log("Ad stand-in: ad clicked");
        return true;
    }

    public static void RequestRewardedVideo(string id)
    {
        Engine.Schedule(answerDelay, () =>
        {
            rewardedLoaded = !noFill;
            if (noFill) MoPubManager.RewardedFailed(id); else MoPubManager.RewardedLoaded(id);
        });
    }

    public static void ShowRewardedVideo(string id)
    {
        if (!rewardedLoaded) return;
        rewardedLoaded = false;
        rewardedShown++;
        Debug.Log("Ad stand-in: rewarded video shown");
        MoPubManager.RewardedShown(id);
        if (TakeClick()) MoPubManager.RewardedClicked(id);
        Engine.Schedule(answerDelay, () =>
        {
            if (!closeVideoBeforeReward) { Debug.Log("Ad stand-in: reward"); MoPubManager.RewardedReward(id); }
            Debug.Log("Ad stand-in: rewarded video closed");
            MoPubManager.RewardedClosed(id);
        });
    }
}

namespace PresageLib
{
    public static class Presage
    {
        public static string apiKey;
        public static void Initialize(string key) { apiKey = key; Debug.Log("Ad stand-in: Presage initialised"); }
    }
}
