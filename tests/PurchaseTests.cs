/*
 * Drives store purchases from the settings and play screens and checks what each one grants.
 * Without store approval, the no-ads, restore, banner and character buys all end with nothing
 * granted and the progress panel gone. With ApprovePurchasesForTests(true), the no-ads buy is
 * stored, hides its button and logs the banner being hidden.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PurchaseTests : GameTest
{
    /// <summary>
    /// Opens the settings panel and gives it a second to appear.
    /// </summary>
    static void OpenSettings()
    {
        Run("click ButtonSettings", "wait 1");
    }

    [Fact]
    public void NoAdsRestoreAndBannerPurchasesEndUnpaid()
    {
        // Set before Program.Start so the started game already sees the no-ads banner setting.
        ObscuredPrefs.SetBool("config_showNoAdsBanner", true);
        Program.Start();
        Run("wait 1");
        OpenSettings();
        Run("click ButtonNoAds");
        Assert.True(UI.progressPanel.activeSelf);
        Run("wait 1.2");
        Assert.False(UI.progressPanel.activeSelf);
        Assert.True(UI.buttonNoAds.activeSelf);

        Run("click ButtonRestore");
        Assert.True(UI.progressPanel.activeSelf);
        Run("wait 1.2");
        Assert.False(UI.progressPanel.activeSelf);

        Run("click ButtonCloseSettings", "wait 1", "click ButtonStart", "wait 1", "click BannerNoAds", "wait 0.6");
        Assert.True(UI.progressPanel.activeSelf);
        // While the banner purchase waits, the game is paused at timeScale 0; after the wait it
        // must be back to 1.
        Assert.Equal(0, Time.timeScale);
        Run("wait 1.2");
        Assert.False(UI.progressPanel.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.False(ObscuredPrefs.GetBool("noads"));
    }

    [Fact]
    public void CharacterBoughtForMoneyEndsUnpaid()
    {
        // Character 11 is not in the store, which answers at once.
        Program.Start();
        // The 150 drag turns the wheel onto character 11, as the next assert checks.
        Run("wait 1", "click ButtonChars", "wait 1", "drag 150 0.5", "wait 2");
        Assert.Equal(11, ObscuredPrefs.GetInt("buyCharIndex"));
        Run("click ButtonBuyChar");
        // The busy panel is already down right after the click, since the store answers at once.
        Assert.False(GlobalManager.characterPicker.busyPanel.activeSelf);
        Assert.False(CharacterPicker.IsCharacterAvailable(11));
        Run("drag -60 0.3", "wait 2");
        // Dragging back by -60 lands the wheel on character 0.
        Assert.Equal(0, ObscuredPrefs.GetInt("buyCharIndex"));
    }

    [Fact]
    public void NoAdsBoughtWithTheStoreApprovingHidesTheAds()
    {
        UnityPurchasing.ApprovePurchasesForTests(true);
        Program.Start();
        Run("wait 1");
        OpenSettings();
        Run("click ButtonNoAds", "wait 1.2");
        Assert.True(ObscuredPrefs.GetBool("noads"));
        Assert.False(UI.buttonNoAds.activeSelf);
        // The banner hide message must be the very last logged line of the purchase.
        Assert.EndsWith("[mopub] banner hidden", output.ToString().Trim());
    }
}
