/*
 * Lazily created singleton that keeps difficulty-adjustment state in PlayerPrefs. GameOver counts
 * failures on levels 10 and above. LevelSuccess, on each multiple of 4 from 12 up, turns that
 * count into an Increase, None or Decrease verdict and then resets it.
 */
using UnityEngine;

public class AdaptiveLevels
{

    private static AdaptiveLevels instance = null;

    private AdaptiveLevels()
    {
    }

    public static AdaptiveLevels Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AdaptiveLevels();
            }
            return instance;
        }
    }

    private int GameOverCount
    {
        get { return PlayerPrefs.GetInt("LevelGameOverCount", 0); }
        set { PlayerPrefs.SetInt("LevelGameOverCount", value); }
    }

    private int LastAdaptiveLevel
    {
        get { return PlayerPrefs.GetInt("LastAdaptiveLevel", 0); }
        set { PlayerPrefs.SetInt("LastAdaptiveLevel", value); }
    }

    /// <summary>
    /// This is index value, not level number!!
    /// </summary>
    public int CurrentAdaptiveIndex
    {
        get { return PlayerPrefs.GetInt("CurrentAdaptiveIndex", 0); }
        // The stored value is clamped to 0..6, so setting 7 saves 6 and setting -1 saves 0.
        set { PlayerPrefs.SetInt("CurrentAdaptiveIndex", Mathf.Clamp(value,0,6)); }
    }

    public void GameOver(int level)
    {
        if(level < 10)
        {
            return;
        }       
            
        ++GameOverCount;
    }

    public AdaptiveStatus LevelSuccess(int level)
    {
        Debug.Log(level + " level: " + GameOverCount);
        if( Values.AdaptiveActiveStatus == false)
        {
            return AdaptiveStatus.None;
        }
                
        // A level that matches the last judged level is skipped, so beating it again right away
        // does not adjust difficulty twice.
        if (LastAdaptiveLevel == level)
        {
            return AdaptiveStatus.None;
        }

        if (level < 10)
        {
            return AdaptiveStatus.None;
        }
        Debug.Log("CHECK FOR ADAPTIVE: " + level);

        if ((level % 4) != 0)
        {
            return AdaptiveStatus.None;
        }

        if ((level % 4) == 0)
        {
            // The count is cleared and the level recorded before any verdict returns, so every
            // checked level starts a fresh window.
            var tempCount = GameOverCount;
            GameOverCount = 0;
            LastAdaptiveLevel = level;

            // Since the last check, 0 or 1 game overs give Increase, 2 or 3 give None, and 4 or
            // more give Decrease.
            if (tempCount > 1 && tempCount <= 3)
            {
                return AdaptiveStatus.None;
            }

            if (tempCount <= 1)
            {
                return AdaptiveStatus.Increase;
            }

            if (tempCount > 3)
            {
                return AdaptiveStatus.Decrease;
            }   
        }
        return AdaptiveStatus.None;
    }
}
