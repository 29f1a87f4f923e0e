/*
 * Shows a rating pop-up only on the first showRateUs call of a session, and only while the
 * HAS_RATED preference is 0. rateUsClicked hides the pop-up, records the choice and opens the
 * store page for Application.identifier when the player agrees.
 */
using UnityEngine;

public class RateUsManager : MonoBehaviour {

	public GameObject androidPopUp;
	string androidUrl=string.Empty;

	int GAME_OPEN_COUNT;
	int gameOverCount;
	public bool isInShow;
	
    void Awake () {
		instance=this;
        androidUrl="https://play.google.com/store/apps/details?id=" + Application.identifier;
    }
    void Start () {
		gameOverCount=0;
		// AnalyticsManager counts the opens under this key; reading it here keeps one open from
		// counting twice.
		GAME_OPEN_COUNT=PlayerPrefs.GetInt("GAME_OPEN_COUNT", 0);
	}
	[HideInInspector]
	public static RateUsManager instance;
	public void showRateUs()
	{
		gameOverCount++;
		if(gameOverCount==1)
		{
			int HAS_RATED=PlayerPrefs.GetInt("HAS_RATED",0);
			if(HAS_RATED==0)				
			{
				isInShow=true;
				androidPopUp.SetActive(true);
			}
		}
	}


	public void rateUsClicked(int result)//0 dismiss, 1 thank you, -1 never show again
	{
		androidPopUp.SetActive(false);
		isInShow=false;
		// Both -1 and 1 stop future prompts; 0 keeps HAS_RATED at 0, so the pop-up can return next
		// session.
		switch(result)
		{
			case -1:
				PlayerPrefs.SetInt("HAS_RATED",-1);
			break;
			case 0:
			
			break;
			case 1:
				PlayerPrefs.SetInt("HAS_RATED",1);
				if (!string.IsNullOrEmpty(androidUrl))
					Application.OpenURL(androidUrl);
				break;
			
		}
	}
}
