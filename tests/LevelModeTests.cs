/*
 * Checks level mode: turning it on from the menu or by a typed level, how many pieces each level
 * lays out, finishing a level at its flag and finishing the last one. Pieces are counted as the
 * children of the course container, where two pieces placed by hand come before a level's own.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class LevelModeTests : GameTest
{
    static int Pieces { get { return Level.terrainContainer.transform.childCount; } }

    [Fact]
    public void SwitchingModeLoadsLevelOneWithItsProgressBar()
    {
        Program.Start();
        Run("wait 1", "click ButtonMode", "wait 1.5");
        Assert.True(ObscuredPrefs.GetBool("levelMode"));
        Assert.Equal(1, ObscuredPrefs.GetInt("level"));
        // The two pieces placed by hand and the five of Level1.
        Assert.Equal(2 + 5, Pieces);

        Run("click ButtonStart", "wait 3");
        Assert.True(UI.progressBar.activeSelf);
        Assert.Contains("LevelNumber: 1", ScreenText);
    }

    [Theory]
    [InlineData("3", 3)]
    [InlineData("9", 0)]
    public void SetLevelLoadsALevelInRangeOnly(string typed, int loaded)
    {
        ObscuredPrefs.SetInt("bestScore", 73);
        Program.Start();
        Run("wait 1", "click ButtonSettings", "wait 1", "type LevelInput " + typed, "click ButtonSetLevel", "wait 1.5");
        Assert.Equal(loaded > 0, ObscuredPrefs.GetBool("levelMode"));
        Assert.Equal(loaded, ObscuredPrefs.GetInt("level"));
        Assert.Equal(loaded > 0, !UI.panelSettings.activeSelf);
        // Level n lays out 2 + 2n + 3 pieces, so a typed 3 gives 11; 9 is refused and leaves the
        // endless course of 2 + 12 * 8 = 98.
        Assert.Equal(loaded > 0 ? 2 + 2 * loaded + 3 : 2 + 12 * 8, Pieces);
        // The 73 set as bestScore shows up as bestScoreEndless only when a level is loaded.
        Assert.Equal(loaded > 0 ? 73 : 0, ObscuredPrefs.GetInt("bestScoreEndless"));
    }

    [Fact]
    public void LandingAtTheFinishFlagCompletesTheLevel()
    {
        GlobalManager.SetLevelMode(true);
        ObscuredPrefs.SetInt("level", 2);
        StartRound();
        StandOn(Piece("FinishFlag(Clone)", -1), 0.8f);
        Run("hold 0.5", "wait 3");
        Assert.True(UI.panelComplete.activeSelf);
        Assert.Contains("LevelCompleteText: Level 2", ScreenText);
        // 60 is 10 more than the 50 gems a new game starts with.
        Assert.Contains("GemsText: 60", ScreenText);
        Assert.Equal(3, ObscuredPrefs.GetInt("level"));

        // Touching the finish piece again finishes nothing more.
        Climber.body.transform.position += Vector3.up * 3;
        Run("wait 0.5");
        StandOn(Piece("FinishFlag(Clone)"), 0.5f);
        Run("wait 3");
        Assert.Contains("GemsText: 60", ScreenText);
        Assert.Equal(3, ObscuredPrefs.GetInt("level"));

        Run("click ButtonNextLevel", "wait 1.5");
        // Level 3 is loaded now: 2 + 2 * 3 + 3 = 11 pieces, the same count a typed 3 gives.
        Assert.Equal(2 + 9, Pieces);
    }

    [Fact]
    public void FinishingTheLastLevelLeavesLevelMode()
    {
        ObscuredPrefs.SetInt("bestScoreEndless", 73);
        GlobalManager.SetLevelMode(true);
        ObscuredPrefs.SetInt("level", GlobalManager.maxLevel);
        StartRound();
        StandOn(Piece("FinishFlag(Clone)", -1), 0.8f);
        Run("hold 0.5", "wait 3");
        Assert.Contains("LevelCompleteText: Level " + GlobalManager.maxLevel, ScreenText);
        // The last level turns level mode off but leaves level at maxLevel, and the next level
        // button then opens the endless course, which shows the endless best score.
        Assert.False(ObscuredPrefs.GetBool("levelMode"));
        Assert.Equal(GlobalManager.maxLevel, ObscuredPrefs.GetInt("level"));

        Run("click ButtonNextLevel", "wait 1.5");
        Assert.Contains("BestSignScore: 73", ScreenText);
    }
}
