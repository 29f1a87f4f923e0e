/*
 * Static helpers that each send one Adjust event when an interstitial or rewarded ad is shown or
 * clicked. Each event is identified by its own fixed token string, and no method returns anything.
 */
using UnityEngine;
using com.adjust.sdk;


public class Tracker
{
    
    public static void TrackInterstitialsShown()
    {
        
     	AdjustEvent adjustEvent = new AdjustEvent("ADJUST_EVENT_TOKEN_INTERSTITIAL_SHOWN");
		Adjust.trackEvent(adjustEvent);
    }
    
    public static void TrackInterstitialsClicked()
    {
    	AdjustEvent adjustEvent = new AdjustEvent("ADJUST_EVENT_TOKEN_INTERSTITIAL_CLICKED"); 
		Adjust.trackEvent(adjustEvent);
    }
    
    public static void TrackRewardedVideoShown()
    {
	
        AdjustEvent adjustEvent = new AdjustEvent("ADJUST_EVENT_TOKEN_REWARDED_SHOWN"); 
		Adjust.trackEvent(adjustEvent);
    }
    
    
    public static void TrackRewardedVideoClicked()
    {
	      AdjustEvent adjustEvent = new AdjustEvent("ADJUST_EVENT_TOKEN_REWARDED_CLICKED"); 
		Adjust.trackEvent(adjustEvent);
    }
}
