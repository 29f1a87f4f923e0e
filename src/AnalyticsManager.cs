/*
 * Starts the Facebook SDK on Awake and GameAnalytics on Start. One second later it logs a Facebook
 * event on the first launch, and another on the second launch that names the current level.
 * Milestone and player-action events go to Firebase Analytics, and PlayerPrefs flags guard the
 * milestone events so each fires once per install. Every Awake overwrites instance.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{
	public static AnalyticsManager instance;

    private bool analyticInitialized;

    public int IS_FIRST_TIME_OPENED {
      // Stored as an int flag: 0 until the first launch has been logged, then 1.
      get { return PlayerPrefs.GetInt("IS_FIRST_TIME_OPENED",0); }
      set { PlayerPrefs.SetInt("IS_FIRST_TIME_OPENED",value); }
    }

    public int GAME_OPEN_COUNT {
      get { return PlayerPrefs.GetInt("GAME_OPEN_COUNT",0); }
      set { PlayerPrefs.SetInt("GAME_OPEN_COUNT",value); }
    }

    void Awake ()
    {
	    instance = this;
        // If the SDK is already running, only the activation event is sent; otherwise InitCallback
        // sends it once initialization succeeds.
        if (!FB.IsInitialized) {
          // Initialize the Facebook SDK
          FB.Init(InitCallback, OnHideUnity);
        } else {
          // Already initialized, signal an app activation App Event
          FB.ActivateApp();
        }
    }

    private void InitCallback ()
    {
      if (FB.IsInitialized) {
        // Signal an app activation App Event
        FB.ActivateApp();
      } else {
        Debug.Log("Failed to Initialize the Facebook SDK");
      }
    }

    private void OnHideUnity (bool isGameShown)
    {
    }

    /// <summary>
    /// Unity runs this Start as a coroutine, so the launch events are logged one second after
    /// GameAnalytics starts, reading GameManager.instance at that moment.
    /// </summary>
    private IEnumerator Start ()
	{
	    GameAnalyticsSDK.GameAnalytics.Initialize();
	    analyticInitialized = true;
	    yield return new WaitForSeconds(1);
		// The flag persists in PlayerPrefs, so FirstTimeOpened is logged only on the first launch
		// after install.
		if(IS_FIRST_TIME_OPENED == 0) {
          IS_FIRST_TIME_OPENED = 1;
          FB.LogAppEvent("FirstTimeOpened");
        }

        // The counter rises on every launch and equals 2 only on the second one; at level 7 the
        // event name becomes SecondTimeOpenCurrentLevel_7.
        ++GAME_OPEN_COUNT;
        if(GAME_OPEN_COUNT == 2){
          FB.LogAppEvent("SecondTimeOpenCurrentLevel_"+GameManager.instance.LEVEL, 1f);
        }
	}

    public int LEVEL_5_COMPLETED_EVENT_SENT {
        get { return PlayerPrefs.GetInt("LEVEL_5_COMPLETED_EVENT_SENT", 0); }
        set { PlayerPrefs.SetInt("LEVEL_5_COMPLETED_EVENT_SENT", value); }
    }

    public int LEVEL_10_COMPLETED_EVENT_SENT {
        get { return PlayerPrefs.GetInt("LEVEL_10_COMPLETED_EVENT_SENT", 0); }
        set { PlayerPrefs.SetInt("LEVEL_10_COMPLETED_EVENT_SENT", value); }
    }

    public int LEVEL_20_COMPLETED_EVENT_SENT {
        get { return PlayerPrefs.GetInt("LEVEL_20_COMPLETED_EVENT_SENT", 0); }
        set { PlayerPrefs.SetInt("LEVEL_20_COMPLETED_EVENT_SENT", value); }
    }

    public int LEVEL_50_COMPLETED_EVENT_SENT {
        get { return PlayerPrefs.GetInt("LEVEL_50_COMPLETED_EVENT_SENT", 0); }
        set { PlayerPrefs.SetInt("LEVEL_50_COMPLETED_EVENT_SENT", value); }
    }

    /// <summary>
    /// Reads GameManager's current level. Each milestone flag is set before its event is sent, so
    /// levels 5, 10, 20 and 50 are reported at most once each, and any other level sends nothing.
    /// </summary>
    public void checkForLevelCompleteSendEvent()
    {
        if(GameManager.instance.LEVEL == 5 && LEVEL_5_COMPLETED_EVENT_SENT == 0)
        {
            LEVEL_5_COMPLETED_EVENT_SENT = 1;
            Debug.Log("Sending Event For 5");
            Firebase.Analytics.FirebaseAnalytics.LogEvent("REACHED_LEVEL_5");
        }
        else if (GameManager.instance.LEVEL == 10 && LEVEL_10_COMPLETED_EVENT_SENT == 0)
        {
            LEVEL_10_COMPLETED_EVENT_SENT = 1;
            Debug.Log("Sending Event For 10");
            Firebase.Analytics.FirebaseAnalytics.LogEvent("REACHED_LEVEL_10");
        }
        else if (GameManager.instance.LEVEL == 20 && LEVEL_20_COMPLETED_EVENT_SENT == 0)
        {
            LEVEL_20_COMPLETED_EVENT_SENT = 1;
            Debug.Log("Sending Event For 20");
            Firebase.Analytics.FirebaseAnalytics.LogEvent("REACHED_LEVEL_20");
        }
        else if (GameManager.instance.LEVEL == 50 && LEVEL_50_COMPLETED_EVENT_SENT == 0)
        {
            LEVEL_50_COMPLETED_EVENT_SENT = 1;
            Debug.Log("Sending Event For 50");
            Firebase.Analytics.FirebaseAnalytics.LogEvent("REACHED_LEVEL_50");
        }
    }

    public void sendAdWatchedForPlayingBonusAgain() {
        Debug.Log("Sending sendAdWatchedForPlayingBonusAgain");
        Firebase.Analytics.FirebaseAnalytics.LogEvent("WATCHED_AD_FOR_REPLAY_BONUS");
    }

    public void sendAdWatchedForSecondChance() {
        Debug.Log("Sending sendAdWatchedForPlayingBonusAgain");
        Firebase.Analytics.FirebaseAnalytics.LogEvent("WATCHED_AD_FOR_SECOND_CHANCE");
    }

    public void sendPlayerEnterMarket() {
        Debug.Log("Sending sendPlayerEnterMarket");
        Firebase.Analytics.FirebaseAnalytics.LogEvent("ENTERED_STORE");
    }

    public void sendPlayerEnterSpecialMode() {
        Debug.Log("Sending sendPlayerEnterSpecialMode");
        Firebase.Analytics.FirebaseAnalytics.LogEvent("ENTERED_SPECIAL_MODE");
    }

    void OnApplicationPause(bool pauseStatus)
    {
	    if (!analyticInitialized)
	    {
           return;
	    }
	}

}
