/*
 * Exercises the character selector: a wheel of classic characters 0 to 11 and a legends wheel from
 * 12, snapping, shading, gem purchases, the roulette, video unlocks, achievement legends and
 * playing with the chosen character. OpenSelector writes prefs before Program.Start so the game
 * starts with them, then opens the selector. Selected reads buyCharIndex, which the wheel updates
 * as it settles.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class SelectorTests : GameTest
{
    static CharacterPicker Picker { get { return GlobalManager.characterPicker; } }
    /// <summary>
    /// The character under the wheel's pointer, as the picker stores it.
    /// </summary>
    static int Selected { get { return ObscuredPrefs.GetInt("buyCharIndex"); } }

    static void OpenSelector(int gems)
    {
        // Skips the tutorial and sets the gem count before the game starts.
        ObscuredPrefs.SetBool("tutorialFinished", true);
        ObscuredPrefs.SetInt("gems", gems);
        Program.Start();
        Run("wait 1", "click ButtonChars", "wait 1");
    }

    // How a character's model on the wheel is shaded against its own colour: 1 shown, 0.2 dimmed.
    static float Shade(int character)
    {
        // Characters below 12 are children of the first wheel; the rest sit on the second at index
        // minus 12, e.g. 13 is child 1 of wheel 1.
        Transform wheel = Picker.transform.GetChild(character < 12 ? 0 : 1);
        Color shown = wheel.GetChild(character < 12 ? character : character - 12).GetComponentInChildren<MeshRenderer>().material.color;
        Color own = ((GameObject)Resources.Load("CharModel" + character)).GetComponentInChildren<MeshRenderer>().material.color;
        // The shown alpha over the model's own alpha, rounded to 3 places so 0.2 compares exactly.
        return (float)System.Math.Round(shown.a / own.a, 3);
    }

    [Fact]
    public void WheelTurnsSnapsToASlotAndSwitchesToTheLegends()
    {
        ObscuredPrefs.SetInt("ach1", 3);
        OpenSelector(50);
        Assert.Contains("WheelTitle: Classic climbers", ScreenText);
        Assert.Equal(0, Selected);

        // The wheel settles on character 2 at a y angle of 60, i.e. 30 degrees per slot.
        Run("drag -300 0.5", "wait 2");
        Assert.Equal(2, Selected);
        float angle = Picker.transform.GetChild(0).eulerAngles.y;
        Assert.True(Mathf.Abs(angle - 60) < 1, "wheel at " + angle);
        // The owned character 0 is shown at full shade, the locked character 2 dimmed to 0.2.
        Assert.Equal(1, Shade(0));
        Assert.Equal(0.2f, Shade(2));
        // A locked classic character costs 400 gems.
        Assert.Contains("ButtonUnlockChar: 400", ScreenText);

        Run("click ButtonNext", "wait 1");
        Assert.Contains("WheelTitle: Legends", ScreenText);
        // Legends map to achievements by index minus 12, e.g. legend 13 reads ach1 and its goal.
        int achievement = Selected - 12;
        Assert.Contains("AchievementText: " + Achievements.achievementDesc[achievement], ScreenText);
        Assert.Contains("ProgressText: " + ObscuredPrefs.GetInt("ach" + achievement) + "/" + Achievements.achievementsGoals[achievement], ScreenText);

        Run("click ButtonPrev", "wait 1");
        Assert.Contains("WheelTitle: Classic climbers", ScreenText);
        Assert.DoesNotContain("AchievementText", ScreenText);
    }

    [Fact]
    public void SelectorOpensOnTheWheelOfTheCurrentCharacter()
    {
        CharacterPicker.makeCharacterAvailable(15);
        ObscuredPrefs.SetInt("currentCharacter", 15);
        OpenSelector(50);
        Assert.Contains("WheelTitle: Legends", ScreenText);
        Assert.Equal(15, Selected);
        Assert.Contains("ButtonChoose: Choose", ScreenText);
    }

    [Fact]
    public void FourHundredGemsBuyTheSelectedCharacter()
    {
        OpenSelector(450);
        Run("drag -300 0.5", "wait 2", "click ButtonUnlockChar");
        Assert.True(CharacterPicker.IsCharacterAvailable(2));
        Assert.Equal(2, ObscuredPrefs.GetInt("currentCharacter"));
        // 450 gems less the 400 price leaves 50.
        Assert.Contains("CoinText: 50", ScreenText);
        Assert.Contains("ButtonChoose: Choose", ScreenText);
    }

    [Fact]
    public void RouletteUnlocksARandomLockedCharacterThatIsNoVideoCharacter()
    {
        ObscuredPrefs.SetBool("config_RVUsers", true);
        OpenSelector(250);
        Run("click ButtonRoulette", "wait 4");
        // Characters 1 to 11 are checked: exactly one unlocked, and not 4, 6 or 8, which with
        // config_RVUsers are unlocked by videos.
        int[] unlocked = Enumerable.Range(1, 11).Where(CharacterPicker.IsCharacterAvailable).ToArray();
        Assert.Single(unlocked);
        Assert.DoesNotContain(unlocked[0], new[] { 4, 6, 8 });
        Assert.Equal(unlocked[0], ObscuredPrefs.GetInt("currentCharacter"));
        // 250 gems less the spin leaves 50, so the roulette costs 200.
        Assert.Contains("CoinText: 50", ScreenText);
    }

    // Tapped away from while it turns, the roulette keeps its prize and chooses no locked character.
    [Theory]
    [InlineData("ButtonNext")]
    [InlineData("ButtonBack")]
    public void TappingAwayDuringTheRouletteKeepsItsPrize(string button)
    {
        OpenSelector(250);
        // The tap comes right after the spin starts, before the wheel settles.
        Run("click ButtonRoulette", "click " + button, "wait 4");
        Assert.Single(Enumerable.Range(1, 11), CharacterPicker.IsCharacterAvailable);
        Assert.True(CharacterPicker.IsCharacterAvailable(ObscuredPrefs.GetInt("currentCharacter")));
        Assert.Equal(50, ObscuredPrefs.GetInt("gems"));
    }

    // Without video unlocks, characters 4, 6 and 8 are bought like the others.
    [Fact]
    public void RouletteWithoutVideoUnlocksLandsOnTheCharactersVideosWouldUnlock()
    {
        // Only characters 4, 6 and 8 are '0' in the first twelve flags, so the roulette can only
        // land on one of them.
        ObscuredPrefs.SetString("characters", "111101010111" + new string('0', 21));
        OpenSelector(250);
        Run("click ButtonRoulette", "wait 4");
        Assert.Single(new[] { 4, 6, 8 }, CharacterPicker.IsCharacterAvailable);
        Assert.Contains("CoinText: 50", ScreenText);
    }

    [Fact]
    public void ThreeWatchedVideosUnlockAVideoCharacter()
    {
        ObscuredPrefs.SetBool("config_RVUsers", true);
        OpenSelector(50);
        Run("drag -900 0.5", "wait 2");
        // Character 4 is a video character, so its button counts watched videos instead of showing
        // a price.
        Assert.Equal(4, Selected);
        Assert.Contains("ButtonRVChar: 0/3", ScreenText);
        Run("click ButtonRVChar");
        Assert.Contains("ButtonRVChar: 1/3", ScreenText);
        Run("click ButtonRVChar");
        Assert.Contains("ButtonRVChar: 2/3", ScreenText);
        Assert.False(CharacterPicker.IsCharacterAvailable(4));
        // The third video unlocks character 4 and hides the video button.
        Run("click ButtonRVChar", "wait 1");
        Assert.True(CharacterPicker.IsCharacterAvailable(4));
        Assert.False(Picker.buttonRVChar.activeSelf);
    }

    [Fact]
    public void EagleThatReachesTheGoalUnlocksItsLegend()
    {
        // ach0 starts at 19, so one eagle brings it to the goal that unlocks legend 12.
        ObscuredPrefs.SetInt("ach0", 19);
        StartRound();
        StandOn(Piece("Eagle", -1), 0.8f);
        Run("hold 0.5", "wait 2", "hold 0.6", "wait 2");
        Assert.True(CharacterPicker.IsCharacterAvailable(12));

        // Goes home and onto the legends wheel to see legend 12 shown and 13 still dimmed.
        Run("click ButtonSettings", "wait 1", "click ButtonHome", "wait 1.5", "click ButtonChars", "wait 1", "click ButtonNext", "wait 1");
        Assert.Equal(1, Shade(12));
        Assert.Equal(0.2f, Shade(13));
    }

    [Fact]
    public void ChosenCharacterClimbsTheNextRoundWithItsModelAndSounds()
    {
        OpenSelector(450);
        // The long drag ends on character 5; buying and choosing it loads the play scene.
        Run("drag -1200 1", "wait 2", "click ButtonUnlockChar", "wait 1.5", "click ButtonChoose", "wait 1");
        Assert.Equal("GamePlayScene", Player.activeScene);
        Assert.Equal("CharModel5(Clone)", Climber.model.name);

        Run("click ButtonStart", "wait 1", "hold 0.5", "wait 1");
        // A strike must play the clownHit sound on one of the sfx audio sources.
        Assert.Contains(GlobalManager.sfx.GetComponents<AudioSource>(), s => s.played.Contains("clownHit"));
    }
}
