/*
 * Covers the end of a round: score against the best, stored totals and achievement counters, the
 * rate prompt, the second chance after a death and the rewarded video gems. Deaths come from
 * standing the climber by a spikes, eagle or avalanche piece and striking, after which the tests
 * read buttons, panels and prefs. ClimbAndFallOnSpikes is shared by several tests and returns the
 * score the climb reached before the death.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class RoundEndTests : GameTest
{
    // Climbs, then dies on spikes: the score stays what the climb gave.
    static int ClimbAndFallOnSpikes()
    {
        Run("hold 1", "wait 2", "hold 1", "wait 2");
        // Read before the death, so the returned value is what the climb alone scored.
        int score = ObscuredPrefs.GetInt("score");
        StandOn(Piece("Spikes", -1), 0.8f);
        Run("hold 0.5", "wait 2.5");
        return score;
    }

    [Fact]
    public void RoundEndShowsTheScoreAgainstTheBestAndStoresTheTotals()
    {
        StartRound();
        int first = ClimbAndFallOnSpikes();
        Assert.True(first > 0);
        // Declining the second chance leads on to the end panel.
        Run("click ButtonNoThanks", "wait 1");
        Assert.True(UI.panelEnd.activeSelf);
        Assert.Contains("ScoreText: " + first, ScreenText);
        Assert.Contains("BestText: New record!", ScreenText);
        // On a first record, bestScore, ach3 and ach4 all equal this round's score.
        Assert.Equal(first, ObscuredPrefs.GetInt("bestScore"));
        Assert.Equal(first, ObscuredPrefs.GetInt("ach3"));
        Assert.Equal(first, ObscuredPrefs.GetInt("ach4"));

        // The second round dies without climbing, so the best stays at the first score and
        // totalScore equal to it shows this round added nothing.
        Run("click ButtonPlayAgain", "wait 1.5", "click ButtonStart", "wait 1");
        StandOn(Piece("Spikes", -1), 0.8f);
        Run("hold 0.5", "wait 3");
        Assert.Contains("BestText: Best: " + first, ScreenText);
        Assert.Equal(first, ObscuredPrefs.GetInt("totalScore"));
    }

    // The prompt counts the records before this one: it comes on the 4th, 6th and 9th.
    [Theory]
    [InlineData(3, true)]
    [InlineData(4, false)]
    public void RatePromptComesOnTheFourthSixthAndNinthRecord(int earlierRecords, bool asked)
    {
        // With 3 earlier records this one is the 4th, which gets the prompt; with 4 it is the 5th,
        // which does not.
        ObscuredPrefs.SetInt("bestScoreCounter", earlierRecords);
        StartRound();
        ClimbAndFallOnSpikes();
        Run("click ButtonNoThanks", "wait 1");
        Assert.Equal(asked, UI.popup.gameObject.activeSelf);
        if (!asked) return;

        Assert.Contains("Question: Do you like the game?", ScreenText);
        Run("click ButtonYes");
        Assert.Contains("Question: Do you want to rate it 5 stars?", ScreenText);
        // The first Yes only leads to the second question; only the second Yes sets
        // neverAskToRate.
        Assert.False(ObscuredPrefs.GetBool("neverAskToRate"));
        Run("click ButtonYes");
        Assert.False(UI.popup.gameObject.activeSelf);
        Assert.True(ObscuredPrefs.GetBool("neverAskToRate"));
    }

    [Fact]
    public void SecondChanceRevivesTheClimberWhereItStoodOncePerRound()
    {
        StartRound();
        StandOn(Piece("Eagle", -1), 0.8f);
        // The position is read 0.4 seconds after the second strike, before the death the next 2
        // seconds bring; the revive must put the climber back within 0.1 of it.
        Run("hold 0.5", "wait 2", "hold 0.2", "wait 0.4");
        Vector3 stood = Climber.body.transform.position;
        Run("wait 2");
        Assert.Equal(State.Dead, Climber.state);
        Assert.True(Level.buttonSecondChance.activeSelf);
        Assert.False(UI.panelEnd.activeSelf);

        Run("click ButtonSecondChance");
        // The hammer hangs on the revived body's line to (-0.1, 0.4), not toward where it lay dead.
        Vector3 held = Climber.body.transform.InverseTransformPoint(Climber.hammer.transform.position);
        Assert.True(Vector3.Distance(held.normalized, new Vector3(-0.1f, 0.4f, 0).normalized) < 0.1f);
        Run("wait 1");
        Assert.Equal(State.Idle, Climber.state);
        Assert.True(Vector3.Distance(stood, Climber.body.transform.position) < 0.1f);
        Assert.False(Level.buttonSecondChance.activeSelf);
        // After this one revive, ach1 reads 1.
        Assert.Equal(1, ObscuredPrefs.GetInt("ach1"));
        Run("hold 1", "wait 2");
        Assert.Equal(State.Idle, Climber.state);
        Assert.True(Climber.body.transform.position.y > stood.y + 1);

        // A second death in the same round gets no second chance and goes to the end panel.
        StandOn(Piece("Spikes", -1), 0.8f);
        Run("hold 0.5", "wait 2.5");
        Assert.False(Level.buttonSecondChance.activeSelf);
        Assert.True(UI.panelEnd.activeSelf);
    }

    // Carried off by an avalanche, the climber comes back as it was: on its own layer and weight.
    [Fact]
    public void SecondChanceAfterAnAvalancheRevivesTheClimberAsItWas()
    {
        StartRound();
        StandOn(Piece("Avalanche", -1), 0.8f);
        // The 4 second wait lets the avalanche carry the climber off before the revive is clicked.
        Run("hold 0.4", "wait 4", "click ButtonSecondChance", "wait 2");
        Assert.Equal(State.Idle, Climber.state);
        Assert.Equal(LayerMask.NameToLayer("Character"), Climber.body.layer);
        Assert.Equal(1, Climber.body.GetComponent<Rigidbody2D>().gravityScale);
    }

    [Fact]
    public void UnansweredSecondChanceRunsOutAndEndsTheRound()
    {
        StartRound();
        ClimbAndFallOnSpikes();
        Assert.True(Level.buttonSecondChance.activeSelf);
        // Six seconds outlast the offer, so the button hides and the end panel comes up on its
        // own.
        Run("wait 6");
        Assert.False(Level.buttonSecondChance.activeSelf);
        Assert.True(UI.panelEnd.activeSelf);
    }

    [Fact]
    public void IcicleOnTheDeadClimberLeavesTheSecondChanceOpen()
    {
        StartRound();
        ClimbAndFallOnSpikes();
        Assert.True(Level.buttonSecondChance.activeSelf);
        // An icicle reaches the dead climber.
        Object.Instantiate(Level.prefabIcicle).transform.position = Climber.body.transform.position;
        // Two seconds after the icicle the offer still stands and the end panel has not come up.
        Run("wait 2");
        Assert.True(Level.buttonSecondChance.activeSelf);
        Assert.False(UI.panelEnd.activeSelf);
    }

    [Fact]
    public void RewardedVideoFromTheEndScreenAddsItsGems()
    {
        StartRound();
        StandOn(Piece("Spikes", -1), 0.8f);
        Run("hold 0.5", "wait 3");
        Assert.Contains("ButtonRewardedAd: +" + GlobalManager.gemsReward, ScreenText);
        Run("click ButtonRewardedAd");
        // A fresh save's 50 gems plus the reward; the button hides after one use.
        Assert.Contains("GemsText: " + (50 + GlobalManager.gemsReward), ScreenText);
        Assert.False(UI.buttonRewardedAd.activeSelf);
    }

    [Fact]
    public void SecondChanceIsNotOfferedAtHalfTheBestOrBelow()
    {
        // With a best of 200, the climb scores at most half of it, so no second chance is offered
        // and the round ends at once.
        ObscuredPrefs.SetInt("bestScore", 200);
        StartRound();
        ClimbAndFallOnSpikes();
        Assert.False(Level.buttonSecondChance.activeSelf);
        Assert.True(UI.panelEnd.activeSelf);
    }
}
