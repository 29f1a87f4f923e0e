/*
 * One shop entry for a character or a road. Init sets buttons, colours and cost text from the lock
 * state and unlock type. BuyWithCoin and CharacterUnlockedForMissionType unlock the item by
 * appending its id to MarketManager's id strings. SelectCharacter and SelectRoad make it current
 * through MarketManager and, for roads, ColorManager. CloseAll resets the entry to its disabled
 * look. It reads marketItemType, which only Init sets, so Init must run before the other methods
 * for the character model handling to match the item.
 */
using DG.Tweening;
using Facebook.MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class MarketItem : MonoBehaviour
{
    public int id;
    public LockState lockState;
    public UnlockType unlockType;
    public CharFireTypeEnum charFireTypeEnum;
    public Material roadMaterial;
    public Image characterImage;
    public Image bg;
    public GameObject selectedImage;
    public Text costTxt;
    public Color unlockableCostColor;
    public Color notUnlockableCostColor;
    public Color disAbleColor;
    public GameObject buyLayerBtn;
    public GameObject selectLayerBtn;
    public GameObject charModel;
    public int cost;
    MarketItemType marketItemType;
    

    /// <summary>
    /// Every state starts from CloseAll. The trying state leaves the entry in that closed look, and
    /// the active state selects the item at once.
    /// </summary>
    public void Init(LockState _lockState, MarketItemType itemType)
    {
        marketItemType = itemType;
        CloseAll();
        lockState = _lockState;
        if (lockState == LockState.locked)
        {
            if (unlockType == UnlockType.withCoin)
            {
                buyLayerBtn.SetActive(true);
                // A coin item shows its price, coloured by whether the current balance covers it.
                costTxt.text = cost.ToString();

                if (canBeUnlockedWithCoin())
                {
                    costTxt.color = unlockableCostColor;
                }
                else
                {
                    costTxt.color = notUnlockableCostColor;
                }
            }
            else if (unlockType == UnlockType.withMission)
            {
                buyLayerBtn.SetActive(true);
                // A mission item shows its cost value as a mission number, always in the
                // unaffordable colour.
                costTxt.text = "Mission " + cost.ToString();
                costTxt.color = notUnlockableCostColor;
            }
        }
        else if (lockState == LockState.unLocked)
        {
            selectLayerBtn.SetActive(true);
            bg.color = Color.white;
            characterImage.color = Color.white;
        }
        else if (lockState == LockState.trying)
        {
            
        }
        else if (lockState == LockState.active)
        {
            if (itemType == MarketItemType.character)
                SelectCharacter();
            else
                SelectRoad();
        }
    }

    void CloseAll()
    {
        selectedImage.SetActive(false);
        buyLayerBtn.SetActive(false);
        characterImage.color = Color.white;
        selectLayerBtn.SetActive(false);
        if (marketItemType == MarketItemType.character)
        {
            charModel.SetActive(false);
        }
        bg.color = disAbleColor;
        characterImage.color = disAbleColor;
    }

    /// <summary>
    /// The comparison is &gt;=, so a balance exactly equal to the cost is enough.
    /// </summary>
    bool canBeUnlockedWithCoin()
    {
        if (MarketManager.instance.userCoinCount >= cost)
            return true;
        else
            return false;
    }

    /// <summary>
    /// The cost colour is refreshed whatever the lock state is. The method returns true only when
    /// the item is affordable and still locked.
    /// </summary>
    public bool controlBuyableState()
    {
        if (canBeUnlockedWithCoin())
        {
            costTxt.color = unlockableCostColor;
            if (lockState == LockState.locked)
                return true;
            else
                return false;
        }
        else
        {
            costTxt.color = notUnlockableCostColor;
            return false;
        }
    }

    /// <summary>
    /// Mission items are ignored here. When the balance is short, nothing changes.
    /// </summary>
    public void BuyWithCoin()
    {
        if (unlockType == UnlockType.withMission)
        {
            return;
        }

        if (canBeUnlockedWithCoin())
        {
            MarketManager.instance.spendCoin(cost);
            CloseAll();
            if (marketItemType == MarketItemType.character)
            {
                // The id is appended wrapped in underscores, so id 7 adds "_7_" to the string.
                MarketManager.instance.UnlockedCharacterIDs += "_" + id.ToString() + "_";
                SelectCharacter();
            }
            else
            {
                MarketManager.instance.UnlockedRoadIDs += "_" + id.ToString() + "_";
                SelectRoad();
            }
            // Called after the id string changes, once the item has been unlocked and selected.
            MarketManager.instance.updateProgress();
        }
        else
        {
            
        }
    }

    public void SelectCharacter()
    {
        selectedImage.SetActive(true);
        charModel.SetActive(true);
        MarketManager.instance.ChangeSelectedCharacter(this);
        bg.color = Color.white;
        characterImage.color = Color.white;
        // The fire type's enum value becomes the bullet index. The ball pools switch skins only in
        // normal mode.
        Values.PLAYER_BULLET_INDEX = (int)charFireTypeEnum;

        if (GameManager.instance.gameMode == GameMode.NORMAL_MODE)
        {
            BallPool.instance.ChangeSelectedSkin(Values.PLAYER_BULLET_INDEX);
            PBallPool.instance.ChangeSelectedSkin(Values.PLAYER_BULLET_INDEX);
        }
    }

    public void SelectRoad()
    {
        // A road without a material does nothing, not even showing the selected mark.
        if (roadMaterial != null)
        {
            selectedImage.SetActive(true);
            bg.color = Color.white;
            characterImage.color = Color.white;
            MarketManager.instance.ChangeSelectedRoad(this);
            ColorManager.instance.changeRoad(roadMaterial);
        }
    }

    /// <summary>
    /// Reverts a selected entry to unlocked and offers the select button again.
    /// </summary>
    public void UnSelect()
    {
        selectedImage.SetActive(false);
        selectLayerBtn.SetActive(true);
        if (marketItemType == MarketItemType.character)
        {
            charModel.SetActive(false);
        }
        lockState = LockState.unLocked;
    }

    /// <summary>
    /// Unlocks a mission item without spending coins and without selecting it. Coin items are left
    /// untouched.
    /// </summary>
    public void CharacterUnlockedForMissionType()
    {
        if (unlockType != UnlockType.withMission)
        {
            return;
        }

        CloseAll();
        if (marketItemType == MarketItemType.character)
        {
            MarketManager.instance.UnlockedCharacterIDs += "_" + id.ToString() + "_";
        }
        else
        {
            MarketManager.instance.UnlockedRoadIDs += "_" + id.ToString() + "_";
        }
        MarketManager.instance.updateProgress();
        selectLayerBtn.SetActive(true);
        bg.color = Color.white;
        characterImage.color = Color.white;
        lockState = LockState.unLocked;
    }
}
