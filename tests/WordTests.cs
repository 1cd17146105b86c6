/*
 * Tests the word challenge: taking the letter on the course fills the next letter of the current
 * word, and the last letter of the last word pays that word's reward and restarts the words.
 * Progress is kept in the wordUnlocked and letterUnlocked prefs, which the tests set before
 * StartRound to begin mid-word.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class WordTests : GameTest
{
    // Stands the climber by the letter the course holds today.
    static void TakeTheLetter()
    {
        StandOn(Piece("Letter(Clone)"), 0.95f);
    }

    [Fact]
    public void LetterTakenOnTheCourseFillsTheNextLetterOfTheWord()
    {
        StartRound();
        // A fresh save starts on SNOW, so the course holds its first letter.
        Assert.Equal("S", Piece("Letter(Clone)").GetComponentInChildren<TextMesh>().text);
        TakeTheLetter();
        Run("wait 2");
        Assert.Equal(1, ObscuredPrefs.GetInt("letterUnlocked"));
        Assert.True(UI.letterChallenge.activeSelf);
        Assert.Contains("Word: S", ScreenText);
        Assert.Contains("WordShadow: SNOW", ScreenText);
    }

    [Fact]
    public void LastLetterCompletesTheWordAndPaysItsReward()
    {
        // The last word, SHERPA, pays by its own length, and the words start again from SNOW.
        ObscuredPrefs.SetInt("wordUnlocked", GlobalManager.GetInstance().words.Length - 1);
        // Five letters already taken, so this letter is SHERPA's sixth and last.
        ObscuredPrefs.SetInt("letterUnlocked", 5);
        StartRound();
        TakeTheLetter();
        Run("wait 2");
        Assert.Contains("Word: SHERPA", ScreenText);
        Run("wait 3");
        Assert.Equal(0, ObscuredPrefs.GetInt("wordUnlocked"));
        Assert.Equal(0, ObscuredPrefs.GetInt("letterUnlocked"));
        // The reward is indexed by word length, 6 for SHERPA, on top of the 50 starting gems.
        Assert.Contains("GemsText: " + (50 + GlobalManager.GetInstance().wordReward[6]), ScreenText);

        // Clearing lastWordTime before going home, so the home screen shows SNOW with no letters
        // filled.
        ObscuredPrefs.SetLong("lastWordTime", 0);
        Run("click ButtonSettings", "wait 1", "click ButtonHome", "wait 1.5");
        Assert.Contains("WordShadow: SNOW", ScreenText);
        Assert.DoesNotContain("Word: S", ScreenText);
    }
}
