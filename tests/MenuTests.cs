/*
 * Drives the menus by taps and checks what they change: the settings pause, sound and vibration
 * settings that survive a restart, social links that pay once, what reaches the social platform
 * and the share, the consent popup by culture, and the cross-promotion panel. What the services do
 * is read from the console text that the test base captures.
 */
using System.Globalization;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void SettingsPauseBehindTheBlurToggleSoundAndVibrationAndGoHome()
    {
        StartRound();
        Run("click ButtonSettings", "wait 1");
        Assert.True(UI.panelSettings.activeSelf);
        // Pausing here means a time scale of 0, the blur on and the LevelManager disabled; closing
        // the settings must undo all three.
        Assert.Equal(0, Time.timeScale);
        Assert.True(UI.GetComponent<SuperBlur.SuperBlur>().enabled);
        Assert.False(Level.enabled);

        Run("click ButtonMute", "wait 1.5", "click ButtonVibration");
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(0, ObscuredPrefs.GetFloat("vol"));
        Assert.True(ObscuredPrefs.GetBool("noVibro"));

        Run("click ButtonCloseSettings", "wait 1");
        Assert.False(UI.panelSettings.activeSelf);
        // The score, still fading in when the settings opened, shows in full again.
        Assert.Equal(1, UI.scoreText.GetComponent<UnityEngine.UI.Text>().color.a);
        Assert.Equal(1, Time.timeScale);
        Assert.False(UI.GetComponent<SuperBlur.SuperBlur>().enabled);
        Assert.True(Level.enabled);

        Run("click ButtonSettings", "wait 1", "click ButtonHome", "wait 1.5");
        Assert.False(Level.gameStarted);
        Assert.True(UI.panelStart.activeSelf);
        Assert.True(ObscuredPrefs.GetBool("noVibro"));

        // A second start within the same test, so the volume must come back from what was saved
        // before it.
        Player.Reset();
        Program.Start();
        Run("wait 1");
        Assert.Equal(0, AudioListener.volume);
    }

    [Fact]
    public void InstagramThenFacebookEachGiveFiftyGemsOnce()
    {
        Program.Start();
        Run("wait 1", "click ButtonInstagram", "wait 2.5");
        Assert.Contains("GemsText: 100", ScreenText);
        // A UnityEngine.Object tests false when it is null or destroyed, so the Instagram button
        // is gone.
        Assert.False(UI.buttonInsta);

        // Moving through settings and the characters screen must not bring the button back.
        Run("click ButtonSettings", "wait 1", "click ButtonCloseSettings", "click ButtonChars", "wait 1", "click ButtonBack", "wait 1");
        Assert.False(UI.buttonInsta);
        Run("click ButtonFacebook", "wait 2.5");
        // 100 plus the 50 from Facebook.
        Assert.Contains("GemsText: 150", ScreenText);

        Player.Reset();
        Program.Start();
        Run("wait 1");
        Assert.False(UI.buttonInsta);
        Assert.False(UI.buttonFacebook);
    }

    [Fact]
    public void LeaderboardAchievementsAndProgressGoToTheSocialPlatform()
    {
        Program.Start();
        Run("wait 1", "click ButtonLeaderboard", "click ButtonAchievements", "click ButtonStart", "wait 1", "hold 0.5", "wait 1");
        string said = output.ToString();
        Assert.Contains("[social] show leaderboard", said);
        Assert.Contains("[social] show achievements", said);
        Assert.Contains("[social] report progress ACHIEVEMENT_ID_HITS_1 1", said);

        StandOn(Piece("Eagle", -1), 0.8f);
        Run("hold 0.5", "wait 2", "hold 0.6", "wait 2");
        Assert.Contains("[social] report progress ACHIEVEMENT_ID_EAGLES_1 20", output.ToString());

        StandOn(Piece("Spikes", -1), 0.8f);
        Run("hold 0.5", "wait 2.5", "click ButtonNoThanks");
        // Any score matches, since the score reached depends on the play.
        Assert.Matches(@"\[social\] report score \d+ on LEADERBOARD_ID", output.ToString());
    }

    [Fact]
    public void ShareWritesTheDeathFrameAndTheScore()
    {
        StartRound();
        Run("hold 1", "wait 2");
        // Read before the climber is moved onto the spikes; the shared text must carry this
        // number.
        int score = ObscuredPrefs.GetInt("score");
        StandOn(Piece("Spikes", -1), 0.8f);
        Run("hold 0.5", "wait 2.5", "click ButtonNoThanks", "wait 1", "click ButtonShare");
        string file = Path.Combine(Application.persistentDataPath, "screenshot.png");
        byte[] png = File.ReadAllBytes(file);
        // Only the first four bytes of the PNG signature are compared; png[0..4] takes bytes 0 to
        // 3.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png[0..4]);
        Assert.Contains("[share] Axe Climber: I got " + score + " in #AxeClimber game! Can you beat me? http://developer.example file " + file, output.ToString());
    }

    // The process's culture decides the region.
    [Theory]
    [InlineData("de-DE", true)]
    [InlineData("en-US", false)]
    public void ConsentIsAskedInListedRegionsUntilGiven(string culture, bool asked)
    {
        // The culture is put back in finally, even when an assert fails, so later tests on this
        // thread don't inherit it.
        CultureInfo before = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(culture);
        try
        {
            Program.Start();
            Run("wait 1");
            Assert.Equal(asked, UI.GDPRPopup.activeSelf);
            if (!asked) return;
            Run("click ButtonConsent");
            Assert.False(UI.GDPRPopup.activeSelf);
            // Consent is kept in plain PlayerPrefs, not ObscuredPrefs, as 1; the 0 passed is what
            // a missing key gives.
            Assert.Equal(1, PlayerPrefs.GetInt("agreed_gdpr", 0));
            Run("click ButtonStart", "wait 1", "click ButtonSettings", "wait 1", "click ButtonHome", "wait 1.5");
            // Coming back home after consent must not show the popup again.
            Assert.False(UI.GDPRPopup.activeSelf);
        }
        finally
        {
            CultureInfo.CurrentCulture = before;
        }
    }

    [Fact]
    public void CrossPromotionHidesWithNothingToPromote()
    {
        Program.Start();
        Run("wait 1");
        // No CrossPromoPanel is found under the start panel, both at start and after the settings
        // close.
        Assert.False(UI.panelStart.GetComponentInChildren<CrossPromoPanel>());
        Run("click ButtonSettings", "wait 1", "click ButtonCloseSettings", "wait 1");
        Assert.False(UI.panelStart.GetComponentInChildren<CrossPromoPanel>());
    }

    [Fact]
    public void CrossPromotionShowsAReadySquareAndHandsOnItsClick()
    {
        // The square is made ready before the program starts, so it is there when the start menu
        // opens.
        GPCManager.MakeSquareReady(new GPCPlacement.SquareInfos { title = "Next game", app_name = "Other App", button = "Get", video_url = "square.mp4" });
        Program.Start();
        Run("wait 1");
        Assert.Contains("SquareTitle: Next game", ScreenText);
        Assert.Contains("SquareAppName: Other App", ScreenText);
        Assert.Contains("SquareButton: Get", ScreenText);
        Assert.Contains("[video] playing square.mp4", output.ToString());
        Run("click ButtonSquare");
        Assert.Contains("[gpc] clicked Other App", output.ToString());
    }
}
