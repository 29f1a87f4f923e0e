/*
 * Singleton that runs MoPub ads on Android. While it is enabled it listens to the MoPubManager
 * SDK, consent, banner, interstitial and rewarded callbacks. Start initializes the SDK; once the
 * SDK reports ready, after a short delay, it refreshes consent and requests rewarded, interstitial
 * and banner ads. Static flags set by the load, fail, expire and show callbacks record whether an
 * interstitial or rewarded video is ready, and a failed load, expiry or close of either type
 * requests the next one. Interstitials wait for a cooldown that counts from the last dismissal or
 * reward, and a rewarded show stores the caller's action in OnRewardedVideoWatched so it runs once
 * when the reward arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys itself.
    /// </summary>
    public static AdManager instance;
    /// <summary>
    /// Seconds that must pass after _lastInterstitialTime before another interstitial may show.
    /// Start sets it to defaultAdInterval, and each shown interstitial adds adIntervalChange, so
    /// with a change of 5 the gaps run 30, 35, 40 seconds.
    /// </summary>
    public static float interstitialCooldown = 30f;
    public static float adIntervalChange;
    public static float defaultAdInterval = 30f;

    /// <summary>
    /// Consent snapshot, filled by UpdateConsentValues after SDK start and partly refreshed by
    /// ConsentStatusChanged on each status event.
    /// </summary>
    private MoPubBase.Consent.Status _currentConsentStatus;
    private bool _canCollectPersonalInfo;
    private bool _shouldShowConsentDialog;
    private bool? _isGdprApplicable = false;

    /// <summary>
    /// Each array holds one ad unit ID; every load, show and destroy call in this class uses index
    /// 0.
    /// </summary>
    private readonly string[] _bannerAdUnits = new[] { "YOUR_BANNER_AD_UNIT_ID" };
    private readonly string[] _interstitialAdUnits = new[] { "YOUR_INTERSTITIAL_AD_UNIT_ID" };
    private readonly string[] _rewardedVideoAdUnits = new[] { "YOUR_REWARDED_VIDEO_AD_UNIT_ID" };

    /// <summary>
    /// Reward action for the current rewarded showing: replaced by showRewarded, then invoked and
    /// set to null when the reward is granted, so one action runs at most once.
    /// </summary>
    public event Action OnRewardedVideoWatched = () => { };
    public static bool rewardedCompleted;
    /// <summary>
    /// True from the moment a rewarded show is requested until the video closes or fails to play.
    /// </summary>
    public static bool rewardedOpened;
    /// <summary>
    /// Readiness flags written by the SDK callbacks; RequestInterstitial and RequestRewarded skip
    /// loading while the matching flag is true.
    /// </summary>
    private static bool _rewardedAvailable;
    private static bool _interstitialAvailable;
    /// <summary>
    /// Realtime timestamp the interstitial cooldown counts from; moved forward when an interstitial
    /// is dismissed and when a rewarded video grants its reward.
    /// </summary>
    private static float _lastInterstitialTime;

    public static int remoteInitialNoAd = 1;

    /// <summary>
    /// Set when a reward arrives and read by the close handler to tell a completed watch from an
    /// abandoned one; cleared after every close.
    /// </summary>
    bool isRewardedGet = false;
    /// <summary>
    /// Chooses which screen the close handler opens if the current rewarded video closes without a
    /// reward.
    /// </summary>
    bool showRewardedForBonus = false;

    private void Awake()
    {
        // Only the first instance survives scene loads. Destroy takes effect at the end of the
        // frame, so a duplicate still runs OnEnable and later OnDisable, which balance its
        // subscriptions.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            Init();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Init()
    {
        // Starting the cooldown clock here means no interstitial can show until
        // interstitialCooldown seconds after this object wakes.
        _lastInterstitialTime = Time.realtimeSinceStartup;
    }

    private void OnEnable()
    {
        // Setup event subscribers
        MoPubManager.OnSdkInitializedEvent += OnSdkInitializedEvent;

        MoPubManager.OnConsentStatusChangedEvent += OnConsentStatusChangedEvent;
        MoPubManager.OnConsentDialogLoadedEvent += OnConsentDialogLoadedEvent;
        MoPubManager.OnConsentDialogFailedEvent += OnConsentDialogFailedEvent;
        MoPubManager.OnConsentDialogShownEvent += OnConsentDialogShownEvent;

        MoPubManager.OnAdLoadedEvent += OnAdLoadedEvent;
        MoPubManager.OnAdFailedEvent += OnAdFailedEvent;
        MoPubManager.OnAdClickedEvent += OnAdClickedEvent;
        MoPubManager.OnAdExpandedEvent += OnAdExpandedEvent;
        MoPubManager.OnAdCollapsedEvent += OnAdCollapsedEvent;

        MoPubManager.OnInterstitialLoadedEvent += OnInterstitialLoadedEvent;
        MoPubManager.OnInterstitialFailedEvent += OnInterstitialFailedEvent;
        MoPubManager.OnInterstitialShownEvent += OnInterstitialShownEvent;
        MoPubManager.OnInterstitialClickedEvent += OnInterstitialClickedEvent;
        MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissedEvent;
        MoPubManager.OnInterstitialExpiredEvent += OnInterstitialExpiredEvent;

        MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoadedEvent;
        MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailedEvent;
        MoPubManager.OnRewardedVideoExpiredEvent += OnRewardedVideoExpiredEvent;
        MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShownEvent;
        MoPubManager.OnRewardedVideoClickedEvent += OnRewardedVideoClickedEvent;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
        MoPubManager.OnRewardedVideoLeavingApplicationEvent += OnRewardedVideoLeavingApplicationEvent;
    }

    /// <summary>
    /// Removes exactly the handlers added in OnEnable. A handler added there and not removed here
    /// stays on the static SDK event after this object is gone.
    /// </summary>
    private void OnDisable()
    {
        // Remove event subscribers
        MoPubManager.OnSdkInitializedEvent -= OnSdkInitializedEvent;

        MoPubManager.OnConsentStatusChangedEvent -= OnConsentStatusChangedEvent;
        MoPubManager.OnConsentDialogLoadedEvent -= OnConsentDialogLoadedEvent;
        MoPubManager.OnConsentDialogFailedEvent -= OnConsentDialogFailedEvent;
        MoPubManager.OnConsentDialogShownEvent -= OnConsentDialogShownEvent;

        MoPubManager.OnAdLoadedEvent -= OnAdLoadedEvent;
        MoPubManager.OnAdFailedEvent -= OnAdFailedEvent;
        MoPubManager.OnAdClickedEvent -= OnAdClickedEvent;
        MoPubManager.OnAdExpandedEvent -= OnAdExpandedEvent;
        MoPubManager.OnAdCollapsedEvent -= OnAdCollapsedEvent;

        MoPubManager.OnInterstitialLoadedEvent -= OnInterstitialLoadedEvent;
        MoPubManager.OnInterstitialFailedEvent -= OnInterstitialFailedEvent;
        MoPubManager.OnInterstitialShownEvent -= OnInterstitialShownEvent;
        MoPubManager.OnInterstitialClickedEvent -= OnInterstitialClickedEvent;
        MoPubManager.OnInterstitialDismissedEvent -= OnInterstitialDismissedEvent;
        MoPubManager.OnInterstitialExpiredEvent -= OnInterstitialExpiredEvent;

        MoPubManager.OnRewardedVideoLoadedEvent -= OnRewardedVideoLoadedEvent;
        MoPubManager.OnRewardedVideoFailedEvent -= OnRewardedVideoFailedEvent;
        MoPubManager.OnRewardedVideoExpiredEvent -= OnRewardedVideoExpiredEvent;
        MoPubManager.OnRewardedVideoShownEvent -= OnRewardedVideoShownEvent;
        MoPubManager.OnRewardedVideoClickedEvent -= OnRewardedVideoClickedEvent;
        MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
        MoPubManager.OnRewardedVideoLeavingApplicationEvent -= OnRewardedVideoLeavingApplicationEvent;
    }

    void Start()
    {

        PresageLib.Presage.Initialize("YOUR_PRESAGE_API_KEY");

        // The interstitial ad unit also serves as the unit the SDK is initialized with; the listed
        // mediation networks and Facebook advanced bidding are set up as part of that
        // initialization.
        var sdkConfig = new MoPubBase.SdkConfiguration()
        {
            AdUnitId = _interstitialAdUnits[0],
            NetworksToInit = new[] { MoPubBase.RewardedNetwork.AdColony, MoPubBase.RewardedNetwork.Facebook, MoPubBase.RewardedNetwork.Unity, MoPubBase.RewardedNetwork.AdMob, MoPubBase.RewardedNetwork.AppLovin, MoPubBase.RewardedNetwork.Chartboost, MoPubBase.RewardedNetwork.IronSource, MoPubBase.RewardedNetwork.Tapjoy, MoPubBase.RewardedNetwork.Vungle },
            AdvancedBidders = new[] { MoPubBase.AdvancedBidder.Facebook }
        };

        MoPubAndroid.InitializeSdk(sdkConfig);

        // These calls only load the plugins for each ad type; the ad requests themselves start
        // once OnSdkInitializedEvent fires.
        MoPubAndroid.LoadBannerPluginsForAdUnits(_bannerAdUnits);
        MoPubAndroid.LoadInterstitialPluginsForAdUnits(_interstitialAdUnits);
        MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(_rewardedVideoAdUnits);

        // The cooldown starts at the default interval and then only grows as interstitials are
        // shown.
        interstitialCooldown = defaultAdInterval;
    }

    private void SdkInitialized()
    {
        // Consent is granted for the user only where GDPR does not apply; elsewhere the SDK's own
        // consent status stands.
        if (MoPubAndroid.IsGdprApplicable == false)
            MoPubAndroid.PartnerApi.GrantConsent();
        // Consent is read back after the grant so the cached values include it.
        UpdateConsentValues();

        // Rewarded videos are requested even when NoAds is set; interstitials and the banner are
        // requested only without it.
        RequestRewarded();
        if (!Values.NoAds)
        {
            RequestInterstitial();
            RequestBanner();
        }
    }

    #region CALLBACKS

    private void OnSdkInitializedEvent(string adUnitId)
    {
        Debug.Log("OnSdkInitializedEvent: " + adUnitId);
        // SdkInitialized runs about 0.1 seconds later on a coroutine of this object;
        // WaitForSeconds uses scaled time, so while Time.timeScale is 0 the wait does not end.
        StartCoroutine(SDKInitializeDelayed());
    }

    private IEnumerator SDKInitializeDelayed()
    {
        yield return new WaitForSeconds(.1f);
        SdkInitialized();
    }

    private void OnConsentStatusChangedEvent(MoPubBase.Consent.Status oldStatus, MoPubBase.Consent.Status newStatus,
        bool canCollectPersonalInfo)
    {
        // Update the locally cached consent values.
        Debug.Log("OnConsetStatusChangedEvent: old=" + oldStatus + " new=" + newStatus + " personalInfoOk=" + canCollectPersonalInfo);
        ConsentStatusChanged(newStatus, canCollectPersonalInfo);
    }

    private void OnConsentDialogLoadedEvent()
    {
        Debug.Log("OnConsentDialogLoadedEvent: dialog loaded");
    }

    private void OnConsentDialogFailedEvent(string err)
    {
        Debug.Log("OnConsentDialogFailedEvent: " + err);
    }

    private void OnConsentDialogShownEvent()
    {
        // Consent dialog was shown
        Debug.Log("OnConsentDialogShownEvent: dialog shown");
    }

    private void OnAdLoadedEvent(string adUnitId, float height)
    {
        Debug.Log("OnAdLoadedEvent: " + adUnitId + " height: " + height);
    }

    private void OnAdFailedEvent(string adUnitId, string error)
    {
        Debug.Log("OnAdFailedEvent: " + adUnitId);
    }

    private void OnAdClickedEvent(string adUnitId)
    {
        Debug.Log("OnAdClickedEvent: " + adUnitId);
    }

    private void OnAdExpandedEvent(string adUnitId)
    {
        Debug.Log("OnAdExpandedEvent: " + adUnitId);
    }

    private void OnAdCollapsedEvent(string adUnitId)
    {
        Debug.Log("OnAdCollapsedEvent: " + adUnitId);
    }

    private void OnInterstitialLoadedEvent(string adUnitId)
    {
        _interstitialAvailable = true;
        Debug.Log("OnInterstitialLoadedEvent: " + adUnitId);
    }

    private void OnInterstitialFailedEvent(string adUnitId, string error)
    {
        _interstitialAvailable = false;
        // A failed load asks for another at once; RequestInterstitial itself retries every 10
        // seconds while the device is offline.
        RequestInterstitial();
    }

    private void OnInterstitialShownEvent(string adUnitId)
    {
        Debug.Log("************INTERSTITIAL SUCCESS************");
        Tracker.TrackInterstitialsShown();
    }

    private void OnInterstitialClickedEvent(string adUnitId)
    {
        Debug.Log("************ INTERSTITIAL CLICKED**********");
        Tracker.TrackInterstitialsClicked();
    }

    private void OnInterstitialDismissedEvent(string adUnitId)
    {
        Debug.Log("************INTERSTITIAL CLOSED************");
        // The cooldown counts from the close of the last interstitial: if it closed at 100 s with
        // a 30 s cooldown, the next one can show from 130 s.
        _lastInterstitialTime = Time.realtimeSinceStartup;
        _interstitialAvailable = false;
        RequestInterstitial();
    }

    private void OnInterstitialExpiredEvent(string adUnitId)
    {
        Debug.Log("OnInterstitialExpiredEvent: " + adUnitId);
        _interstitialAvailable = false;
        RequestInterstitial();
    }

    private void OnRewardedVideoLoadedEvent(string adUnitId)
    {
        _rewardedAvailable = true;
        Debug.Log("*************REWARDED VIDEO READY********** :");
    }

    private void OnRewardedVideoFailedEvent(string adUnitId, string error)
    {
        Debug.Log("************ FAILED TO LOAD REWARDED ; REASON " + error + " ***********");
        _rewardedAvailable = false;
        RequestRewarded();
    }

    private void OnRewardedVideoExpiredEvent(string adUnitId)
    {
        _rewardedAvailable = false;
        RequestRewarded();
        Debug.Log("OnRewardedVideoExpiredEvent: " + adUnitId);
    }

    private void OnRewardedVideoShownEvent(string adUnitId)
    {
        // The video now playing can no longer be shown, so availability drops here; the next
        // request comes from the reward or close handler.
        _rewardedAvailable = false;
        Debug.Log("*************REWARDED VIDEO ENDED**********");
        Tracker.TrackRewardedVideoShown();

        // Only in the editor does the shown event grant the reward and request the next video; on
        // a device those steps happen in the reward and close handlers.
        if (Application.isEditor)
        {
            if (OnRewardedVideoWatched != null)
            {
                OnRewardedVideoWatched();
                OnRewardedVideoWatched = null;
            }
            RequestRewarded();
        } 
    }

    private void OnRewardedVideoClickedEvent(string adUnitId)
    {         
        Debug.Log("*************REWARDED VIDEO CLICKED**********");
       
        Tracker.TrackRewardedVideoClicked();
    }

    private void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error)
    {
        // Only the open flag is cleared here; availability and the next request are left to the
        // other callbacks.
        rewardedOpened = false;
    }

    private void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
    {
        // Restarting the interstitial clock here keeps an interstitial from following a rewarded
        // video within the cooldown.
        _lastInterstitialTime = Time.realtimeSinceStartup;
        // Must be set before the close event arrives; otherwise OnRewardedVideoClosedEvent takes
        // the no-reward path.
        isRewardedGet = true;
        if (OnRewardedVideoWatched != null)
        {
            OnRewardedVideoWatched();
            OnRewardedVideoWatched = null;
        }
        _rewardedAvailable = false;
        RequestRewarded();
        Debug.Log("*************REWARDED VIDEO REWARDED**********");
    }

    private void OnRewardedVideoClosedEvent(string adUnitId)
    {
        rewardedOpened = false;
        _rewardedAvailable = false;
        RequestRewarded();

        // No reward came for this showing, so the player takes the failure path. In special mode
        // the failed watch is reported, a bonus offer continues past the bonus level, and anything
        // else opens the game-over panel without a second chance.
        if (!isRewardedGet)
        {
            if (GameManager.instance.gameMode == GameMode.SPECIAL_MODE)
            {
                SpecialModeManager.instance.watchAdFailed();
            }
            else
            {
                if (showRewardedForBonus)
                {
                    UiManager.instance.continueAfterBonusLevelClicked();
                }
                else
                {
                    UiManager.instance.showGameOverWithoutSecondChancePanel();
                }               
            }
            
        }
        
            
             // Reset on every close so the next showing starts as not rewarded.
             isRewardedGet = false; //default
        Debug.Log("*************REWARDED VIDEO CLOSED**********");
        

    }

    private void OnRewardedVideoLeavingApplicationEvent(string adUnitId)
    {
        Debug.Log("OnRewardedVideoLeavingApplicationEvent: " + adUnitId);
    }

    #endregion

    #region PUBLIC FUNCTIONS

    /// <summary>
    /// Reports ready whenever NoAds is set, because showRewarded then runs the reward action at
    /// once without an ad.
    /// </summary>
    public bool isRewardedReady()
    {
        if (Values.NoAds)
        {
            return true;
        }
        return _rewardedAvailable;
    }

    /// <summary>
    /// Show rewarded ads
    /// </summary>
    /// <param name="rewardAction">Action to execute after ad is watched</param>
    public void showRewarded(Action rewardAction, bool showRewardedForBonus)
    {
        if (Values.NoAds)
        {
            if (rewardAction != null)
            {
                rewardAction();
            }
        }
        else
        {
            // Stored before the availability check, so the flag changes even when no video is
            // shown.
            this.showRewardedForBonus = showRewardedForBonus;
            if (_rewardedAvailable)
            {
                // The action waits here until the reward event runs it.
                OnRewardedVideoWatched = rewardAction;
                Debug.Log("************ SHOWING REWARDED*************");
                rewardedOpened = true;
                MoPubAndroid.ShowRewardedVideo(_rewardedVideoAdUnits[0]);
            }
            else
            {
                // With nothing loaded, the call only starts a new load; the caller's action is not
                // run and the caller must try again.
                RequestRewarded();
                rewardedOpened = false;
                Debug.Log("************ REWARDED NOT LOADED*************");
            }
        }
    }

    /// <summary>
    /// Show interstitial ads
    /// </summary>
    public void showInterstitial()
    {
        if (Values.NoAds)
        {
            return;
        }

        Debug.Log("showInterstitial called");
        // With _lastInterstitialTime at 100 and a cooldown of 30, a call at 120 returns here and a
        // call at 130 goes on.
        if (Time.realtimeSinceStartup - _lastInterstitialTime < interstitialCooldown)
        {
            Debug.Log("... but cooldown is not reached");
            return;
        }

        if (_interstitialAvailable)
        {
            Debug.Log("Do SHOW ADS");
            // Each shown interstitial lengthens the wait before the next one by adIntervalChange.
            interstitialCooldown += adIntervalChange;
            MoPubAndroid.ShowInterstitialAd(_interstitialAdUnits[0]);
        }
        else
        {
            Debug.Log("*******************INTERSTITIAL NOT READY*******************");
            // Requests directly instead of through RequestInterstitial, so this path has no
            // offline retry.
            MoPubAndroid.RequestInterstitialAd(_interstitialAdUnits[0]);
        }
    }

    /// <summary>
    /// Applies the same NoAds, cooldown and readiness checks as showInterstitial, without showing
    /// or requesting anything.
    /// </summary>
    public bool canShowInterstitialAd()
    {
        if (Values.NoAds)
        {
            return false;
        }

        if (Time.realtimeSinceStartup - _lastInterstitialTime < interstitialCooldown)
        {
            return false;
        }

        if (_interstitialAvailable)
        {
            return true;
        }

        return false;
    }
    
    public void showRewardedForColor()
    {
    }
    #endregion

    #region PRIVATE FUNCTIONS

    public void RequestInterstitial()
    {
        // While offline the method reschedules itself by name every 10 seconds until the network
        // returns; renaming it breaks the Invoke string.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Invoke("RequestInterstitial", 10);
            return;
        }

        // An interstitial that is already loaded is not requested again.
        if (!_interstitialAvailable)
        {
            MoPubAndroid.RequestInterstitialAd(_interstitialAdUnits[0]);
        }
    }

    public void RequestRewarded()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Invoke("RequestRewarded", 10);
            return;
        }

        if (!_rewardedAvailable)
        {
            MoPubAndroid.RequestRewardedVideo(_rewardedVideoAdUnits[0]);
        }
    }

    public void RequestBanner()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Invoke("RequestBanner", 10);
            return;
        }

        // Unlike the other requests this one has no readiness check; each call asks the SDK to
        // create the banner at the bottom center.
        MoPubAndroid.CreateBanner(_bannerAdUnits[0], MoPubBase.AdPosition.BottomCenter);
    }

    private void UpdateConsentValues()
    {
        _canCollectPersonalInfo = MoPubAndroid.CanCollectPersonalInfo;
        _currentConsentStatus = MoPubAndroid.CurrentConsentStatus;
        _shouldShowConsentDialog = MoPubAndroid.ShouldShowConsentDialog;
        _isGdprApplicable = MoPubAndroid.IsGdprApplicable;
    }

    public void ConsentStatusChanged(MoPubBase.Consent.Status newStatus, bool canCollectPersonalInfo)
    {
        _canCollectPersonalInfo = canCollectPersonalInfo;
        _currentConsentStatus = newStatus;

        // The event does not carry the dialog flag, so it is read back from the SDK.
        _shouldShowConsentDialog = MoPubAndroid.ShouldShowConsentDialog;
    }

    #endregion

    public void NoAdsBuy()
    {
        // Only the banner is removed here; interstitial and rewarded calls check Values.NoAds each
        // time they run.
        MoPubAndroid.DestroyBanner(_bannerAdUnits[0]);
    }
}
