/*
 * Checks the coin market, the settings menu's sound and vibration switches, the no-ads purchase,
 * and analytics events. Results are read from lists and counters on the SDK types, such as
 * FirebaseAnalytics.LoggedEvents, FB.LoggedEvents, Adjust.TrackedEvents, MoPubAndroid.banners and
 * the sound source's played list. Several tests open a second Play on play.prefsFile to see which
 * choices and events carry over to a later start.
 */
using System.Linq;
using com.adjust.sdk;
using Facebook.Unity;
using Firebase.Analytics;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopSettingsAndAnalyticsTests
{
    static MarketManager Market { get { return MarketManager.instance; } }

    [Fact]
    public void TheMarketSellsCharactersAndRoadsForCoinsAndKeepsTheChoicesAcrossStarts()
    {
        string prefs;
        // Starting with 1000 coins covers both purchases below.
        using (var play = new Play(p => PlayerPrefs.SetInt("userCoinCount", 1000)).Launch())
        {
            play.Do("click UiManager.showMarketPanel\nwait 0.8\nclick UiManager.charButtonClicked");
            Assert.Contains("marketPanelInner charGridPanel", play.State());
            Assert.Contains("ENTERED_STORE", FirebaseAnalytics.LoggedEvents);
            Assert.False(UiManager.instance.marketBtnGO.activeSelf);
            Assert.Equal("2/5", Market.progressText.text);
            play.Do("click MarketItem.BuyWithCoin 1");
            // Character 1 costs 500. Buying it selects it and activates the player's second child
            // in place of the first.
            Assert.Equal(500, Market.userCoinCount);
            Assert.Equal("500", Market.goldText.text);
            Assert.Equal(1, Market.lastSelectedCharacterID);
            Assert.True(Player.instance.transform.GetChild(1).gameObject.activeSelf);
            Assert.False(Player.instance.transform.GetChild(0).gameObject.activeSelf);
            play.Do("click UiManager.roadsButtonClicked");
            Assert.Same(UiManager.instance.buttonActiveSprite, UiManager.instance.roadsButton.image.sprite);
            // Coins fall from 500 to the 200 seen after restart, so this road costs 300. It
            // applies marketItemsRoads[1]'s material to the middle cylinder.
            play.Do("click MarketItem.BuyWithCoin 4");
            Assert.Same(Market.marketItemsRoads[1].roadMaterial, ColorManager.instance.midCyclinder.GetComponent<MeshRenderer>().sharedMaterial);
            Assert.Equal("4/5", Market.progressText.text);
            // 4 of 5 owned is shown as a fill amount of 0.8.
            Assert.Equal(0.8f, Market.progressBar.fillAmount, 3);
            play.Do("click UiManager.hideMarketPanel\nwait 0.8");
            Assert.DoesNotContain("marketPanel", play.State());
            Assert.True(UiManager.instance.marketBtnGO.activeSelf);
            prefs = play.prefsFile;
            using (var second = new Play(prefs: prefs).Launch())
            {
                // After 1000 − 500 − 300, 200 coins are left, and the second launch restores the
                // chosen character and road.
                Assert.Equal(200, Market.userCoinCount);
                Assert.Same(Market.marketItemsCharacters[1], Market.selectedCharacter);
                Assert.True(Player.instance.transform.GetChild(1).gameObject.activeSelf);
                Assert.Same(Market.marketItemsRoads[1].roadMaterial, ColorManager.instance.midCyclinder.GetComponent<MeshRenderer>().sharedMaterial);
            }
        }
    }

    [Fact]
    public void TooFewCoinsOrAMissionItemBuyNothingAndEarningEnoughShowsTheMarker()
    {
        using (var play = new Play().Launch())
        {
            play.Do("click SettingsManager.resetMoneyClicked");
            Assert.Equal(0, Market.userCoinCount);
            play.Do("click MarketItem.BuyWithCoin 1\nclick MarketItem.BuyWithCoin 2");
            // With no coins, neither click buys anything, and only character 0 is recorded as
            // unlocked.
            Assert.Equal("_0_", Market.UnlockedCharacterIDs);
            Assert.False(Market.marketButtonMarker.activeSelf);
            play.Do("click SettingsManager.getMoneyClicked");
            Assert.Equal(500, Market.userCoinCount);
            // Holding 500 coins makes the market button marker appear.
            Assert.True(Market.marketButtonMarker.activeSelf);
            play.Do("click MarketItem.BuyWithCoin 2");
            // Item 2 is not bought even with 500 coins available.
            Assert.Equal(500, Market.userCoinCount);
        }
    }

    [Fact]
    public void TheSettingsMenuExpandsAndItsSwitchesAreKeptAndObeyed()
    {
        string prefs;
        // Paint and environment modes are switched off in the setup callback.
        using (var play = new Play(p => { FirebaseController.PaintModeActive = false; FirebaseController.EnvironmentModeActive = false; }).Launch())
        {
            SettingsPanel panel = SettingsPanel.instance;
            Assert.False(panel.soundButton.gameObject.activeSelf);
            // The menu starts collapsed. The sound button is expected after two clicks and a
            // 0.6-second wait.
            play.Do("click SettingsPanel.SettingsButtonClicked\nclick SettingsPanel.SettingsButtonClicked\nwait 0.6");
            Assert.True(panel.soundButton.gameObject.activeSelf);
            Assert.Equal(1f, panel.restoreButton.color.a);
            play.Do("click SettingsPanel.SoundButtonClicked");
            Assert.Same(panel.soundON, panel.soundButton.sprite);
            play.Do("tap\nhold 0.5\nwait 0.5");
            var source = SoundManager.instance.source;
            // In this short play, 3 to 6 sounds are expected. The first three follow soundClipList
            // in order, with one light vibration per sound.
            Assert.InRange(source.played.Count, 3, 6);
            Assert.Equal(SoundManager.instance.soundClipList.Take(3), source.played.Take(3));
            Assert.Equal(source.played.Count, Object.FindObjectOfType<NiceVibrationsDemoManager>().lightImpacts);
            play.Do("click SettingsPanel.VibrationButtonClicked");
            Assert.Same(panel.vibrationOFF, panel.vibrationButton.sprite);
            play.Do("hold 0.3\nwait 0.5");
            // With vibration off, the extra sounds add no vibrations, so played pulls ahead of
            // lightImpacts.
            Assert.True(source.played.Count > Object.FindObjectOfType<NiceVibrationsDemoManager>().lightImpacts);
            prefs = play.prefsFile;
            using (new Play(prefs: prefs))
            {
                Assert.True(Values.SoundStatus);
                Assert.False(Values.VibrationStatus);
                // The third Play reads sound on and vibration off from the prefs file and shows
                // the vibrationOFF sprite.
                Assert.Same(SettingsPanel.instance.vibrationOFF, SettingsPanel.instance.vibrationButton.sprite);
            }
        }
    }

    [Fact]
    public void NoAdsGoesToTheStoreWhichAnswersUnpaidAndAnApprovedPurchaseRemovesTheAds()
    {
        string prefs;
        using (var play = new Play().Launch())
        {
            play.Do("click Purchaser.BuyNoAds\nclick Purchaser.RestorePurchases");
            Assert.False(Values.NoAds);
            Assert.True(UiManager.instance.noAdsButton.activeSelf);
            // Buying and restoring without approval leave NoAds false, the no-ads button shown and
            // one banner up.
            Assert.Single(MoPubAndroid.banners);
            // Approving the product returns Complete and turns NoAds on.
            Assert.Equal(PurchaseProcessingResult.Complete, UnityPurchasing.ApprovePurchaseForTest(Purchaser.noAdsProductID));
            Assert.True(Values.NoAds);
            // The flag is stored in a form other than the plain string True.
            Assert.NotEqual("True", PlayerPrefs.GetString("NoAds"));
            Assert.Empty(MoPubAndroid.banners);
            Assert.False(UiManager.instance.noAdsButton.activeSelf);
            // The same wait-then-level-change step that shows an interstitial in the analytics
            // test shows none here.
            play.Do("wait 31\nclick SettingsManager.levelSelectionIndexChanged");
            Assert.Equal(0, MoPubAndroid.interstitialsShown);
            prefs = play.prefsFile;
            using (new Play(prefs: prefs).Launch())
            {
                Assert.False(UiManager.instance.noAdsButton.activeSelf);
                Assert.Empty(MoPubAndroid.banners);
            }
        }
    }

    [Fact]
    public void TheStoredNoAdsFlagReadsBackOnlyFromItsOwnEncoding()
    {
        using (new Play())
        {
            Assert.False(Values.NoAds);
            Values.NoAds = true;
            Assert.True(Values.NoAds);
            Values.NoAds = false;
            Assert.False(Values.NoAds);
            PlayerPrefs.SetString("NoAds", "True");
            // A plain True written directly reads back as false, even though Encrypt and Decrypt
            // round-trip True.
            Assert.False(Values.NoAds);
            Assert.Equal("True", EncryptManager.Decrypt(EncryptManager.Encrypt("True")));
        }
    }

    [Fact]
    public void AnalyticsCountOpensAndSendEachLevelMilestoneOnce()
    {
        string prefs;
        using (var play = new Play(p => PlayerPrefs.SetInt("LEVEL", 4)).Launch())
        {
            Assert.True(FB.IsInitialized);
            Assert.Equal(1, FB.activations);
            Assert.True(GameAnalyticsSDK.GameAnalytics.Initialized);
            // Launching activates the Facebook SDK once and logs FirstTimeOpened.
            Assert.Equal(new[] { "FirstTimeOpened" }, FB.LoggedEvents);
            PlayerPrefs.SetInt("LEVEL", 5);
            // Two level changes at level 5 log REACHED_LEVEL_5 only once. Moving to level 20 adds
            // its own event.
            play.Do("click SettingsManager.levelSelectionIndexChanged\nclick SettingsManager.levelSelectionIndexChanged");
            PlayerPrefs.SetInt("LEVEL", 20);
            play.Do("click SettingsManager.levelSelectionIndexChanged");
            Assert.Equal(new[] { "REACHED_LEVEL_5", "REACHED_LEVEL_20" }, FirebaseAnalytics.LoggedEvents);
            // After 25 seconds, a level change tracks the interstitial event with Adjust and logs
            // nothing new to Firebase.
            play.Do("wait 25\nclick SettingsManager.levelSelectionIndexChanged");
            Assert.Equal(new[] { "ADJUST_EVENT_TOKEN_INTERSTITIAL_SHOWN" }, Adjust.TrackedEvents);
            Assert.Equal(2, FirebaseAnalytics.LoggedEvents.Count);
            prefs = play.prefsFile;
            using (var second = new Play(prefs: prefs).Launch())
            {
                // A launch on the same prefs logs SecondTimeOpenCurrentLevel_20 from the stored
                // level, and a later launch logs nothing.
                Assert.Equal(new[] { "SecondTimeOpenCurrentLevel_20" }, FB.LoggedEvents);
            }
            using (var third = new Play(prefs: prefs).Launch())
            {
                Assert.Empty(FB.LoggedEvents);
            }
        }
    }
}
