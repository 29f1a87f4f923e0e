/*
 * Keeps the shop's state for characters and roads: the coin balance, which IDs are unlocked and
 * which item in each list is selected, all stored in PlayerPrefs. At Start it reads that stored
 * state to set each MarketItem to locked, unlocked or active, then refreshes the progress display
 * and the gold text. Other code calls in to earn or spend coins, change the selection or report a
 * passed mission. Each of these writes the new state back to PlayerPrefs and updates the matching
 * UI or item states.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using UnityEngine.Purchasing;

public class MarketManager : MonoBehaviour
{
    #region Character
    public List<MarketItem> marketItemsCharacters;
    public MarketItem selectedCharacter;
    #endregion

    #region Road
    public List<MarketItem> marketItemsRoads;
    public MarketItem selectedRoad;
    #endregion

    public Text progressText;
    public Image progressBar;
    public Text goldText;
    public GameObject marketButtonMarker;
   
    /// <summary>
    /// Set in Awake, so the last MarketManager to wake is the one other scripts reach through this
    /// field.
    /// </summary>
    public static MarketManager instance;

    #region Data
    public int userCoinCount
    {
        set
        {
            PlayerPrefs.SetInt("userCoinCount", value);
        }
        get
        {
            // 88888888 is only the value returned when no balance has been saved yet.
            return PlayerPrefs.GetInt("userCoinCount", 88888888);
        }
    }

    public string UnlockedCharacterIDs
    {
        set
        {
            PlayerPrefs.SetString("UnlockedCharacterIDs", value);
        }
        get
        {
            // Unlocked IDs are stored as one string with each ID wrapped in underscores. The
            // default "_0_" means ID 0 is unlocked from the start.
            return PlayerPrefs.GetString("UnlockedCharacterIDs", "_0_");
        }
    }
    public string UnlockedRoadIDs
    {
        set
        {
            PlayerPrefs.SetString("UnlockedRoadIDs", value);
        }
        get
        {
            return PlayerPrefs.GetString("UnlockedRoadIDs", "_0_");
        }
    }
    public int lastSelectedCharacterID
    {
        set
        {
            PlayerPrefs.SetInt("lastSelectedCharacterID", value);
        }
        get
        {
            return PlayerPrefs.GetInt("lastSelectedCharacterID", 0);
        }
    }
    public int lastSelectedRoadID
    {
        set
        {
            PlayerPrefs.SetInt("lastSelectedRoadID", value);
        }
        get
        {
            return PlayerPrefs.GetInt("lastSelectedRoadID", 0);
        }
    }
    #endregion
    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        #region Character
        for (int i = 0; i < marketItemsCharacters.Count; i++)
        {
            // The ID is searched with its underscores so that ID 1 does not match inside "_10_".
            if (UnlockedCharacterIDs.Contains("_" + marketItemsCharacters[i].id.ToString() + "_"))
            {
                // Within each list, only the unlocked item whose ID equals the saved selection
                // becomes active and is remembered as selected.
                if (lastSelectedCharacterID == marketItemsCharacters[i].id)
                {
                    marketItemsCharacters[i].Init(LockState.active, MarketItemType.character);
                    selectedCharacter = marketItemsCharacters[i];
                }
                else
                {
                    marketItemsCharacters[i].Init(LockState.unLocked, MarketItemType.character);
                }
            }
            else
            {
                marketItemsCharacters[i].Init(LockState.locked, MarketItemType.character);
            }
        }
        #endregion
        #region Road
        for (int i = 0; i < marketItemsRoads.Count; i++)
        {
            if (UnlockedRoadIDs.Contains("_" + marketItemsRoads[i].id.ToString() + "_"))
            {
                if (lastSelectedRoadID == marketItemsRoads[i].id)
                {
                    marketItemsRoads[i].Init(LockState.active, MarketItemType.road);
                    selectedRoad = marketItemsRoads[i];
                }
                else
                {
                    marketItemsRoads[i].Init(LockState.unLocked, MarketItemType.road);
                }
            }
            else
            {
                marketItemsRoads[i].Init(LockState.locked, MarketItemType.road);
            }
        }
        #endregion
        updateProgress();
        updateGoldText();
    }

    void updateGoldText()
    {
        goldText.text = userCoinCount.ToString("N0");
    }

    public void updateProgress()
    {
        // Each stored ID carries two underscores, so half the underscore count is the number
        // unlocked. For example, "_0__2_" has 4 underscores, which gives 2.
        int unlockedCharacterCount = Regex.Matches(UnlockedCharacterIDs, @"_").Count / 2;
        int unlockedRoadCount = Regex.Matches(UnlockedRoadIDs, @"_").Count / 2;
        progressText.text = string.Concat(unlockedCharacterCount + unlockedRoadCount, "/", marketItemsRoads.Count + marketItemsCharacters.Count);
        // The 1f factor makes the division floating-point. For example, 3 unlocked out of 12 items
        // gives a fill of 0.25.
        progressBar.fillAmount = 1f * ((unlockedCharacterCount + unlockedRoadCount) / (1f * marketItemsRoads.Count + marketItemsCharacters.Count));
    }

    public void ChangeSelectedCharacter(MarketItem item)
    {
        if (selectedCharacter != null)
        {
            // The old item is only unselected when the ID changes, so picking the selected
            // character again leaves it selected. The new ID is then saved.
            if (lastSelectedCharacterID != item.id)
            {
                selectedCharacter.UnSelect();
            }
        }
        selectedCharacter = item;
        lastSelectedCharacterID = item.id;
    }
    public void reLoadLastSelectedChar()
    {
        if (selectedCharacter != null)
        {
            selectedCharacter.SelectCharacter();
        }
    }
    public void ChangeSelectedRoad(MarketItem item)
    {
        if (selectedRoad != null)
        {
            // Does the same as the character version, but for roads.
            if (lastSelectedRoadID != item.id)
            {
                selectedRoad.UnSelect();
            }
        }
        selectedRoad = item;
        lastSelectedRoadID = item.id;
    }

    public void earnCoin(int amount)
    {
        userCoinCount += amount;
        updateGoldText();

        foreach (var item in marketItemsCharacters)
        {
            // The marker is switched on if any item reports that it is now buyable. This method
            // never switches it off.
            if (item.controlBuyableState())
            {
                marketButtonMarker.SetActive(true);
            }

        }

        foreach (var item in marketItemsRoads)
        {
            if (item.controlBuyableState())
            {
                marketButtonMarker.SetActive(true);
            }
        }
    }

    public void spendCoin(int amount)
    {
        userCoinCount -= amount;

        updateGoldText();

        foreach (var item in marketItemsCharacters)
        {
            // The return values are ignored here. The calls only refresh each item's buyable state
            // after the balance drops.
            item.controlBuyableState();
        }

        foreach (var item in marketItemsRoads)
        {
            item.controlBuyableState();
        }
    }

    public Material getLastSelectedRoadMaterial()
    {
        // The saved road ID is used as a list index, so each road's ID must match its position in
        // marketItemsRoads.
        return marketItemsRoads[lastSelectedRoadID].roadMaterial;
    }

    public void resetCoin()
    {
        // Spending the whole balance sets it to 0 and refreshes every item's buyable state.
        spendCoin(userCoinCount);
    }

    public void MissionPassed(int missionID)
    {
        foreach (var item in marketItemsCharacters)
        {
            if (item.unlockType == UnlockType.withMission && item.lockState == LockState.locked)
            {
                // For mission-unlocked characters, cost holds a mission ID. Every locked one with
                // a cost at or below the passed mission is unlocked; for example, mission 3
                // unlocks costs 1 to 3.
                if (item.cost <= missionID)
                {
                    Debug.Log("character unlocked mission id: " + missionID);
                    item.CharacterUnlockedForMissionType();
                }
            }
        }
    }

    public void selectedCharacterForThisMission(int missionID)
    {
        foreach (var item in marketItemsCharacters)
        {
            if (item.unlockType == UnlockType.withMission)
            {
                // Unlike MissionPassed, this needs an exact match. Only the first matching
                // character is selected.
                if (item.cost == missionID)
                {
                    item.SelectCharacter();
                    break;
                }
            }
        }
    }
}
