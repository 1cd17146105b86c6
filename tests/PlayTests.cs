/*
 * Checks the climbing round through scripted input: hammer strikes on soft ground, on stone and on
 * a gem, plus how rotation differences wrap. Each round test starts a round, drives holds and
 * waits through Run, then reads the climber's state and position, the camera and the screen text.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    [Fact]
    public void StrikeOnSoftGroundFlingsTheClimberUpAndTheScoreFollows()
    {
        StartRound();
        Vector3 start = Climber.body.transform.position;
        Vector3 camera = Camera.main.transform.position;

        // Two hold-and-wait strikes; the asserts expect the climber more than 2 units higher, back
        // in Idle, with the camera following.
        Run("hold 1", "wait 2", "hold 1", "wait 2");
        float y = Climber.body.transform.position.y;
        Assert.Equal(State.Idle, Climber.state);
        Assert.True(y > start.y + 2);
        // The shown score is the floored height, e.g. y 5.7 shows "ScoreText: 5".
        Assert.Contains("ScoreText: " + Mathf.FloorToInt(y), ScreenText);
        Assert.True(Camera.main.transform.position.y > camera.y + 2);
    }

    [Fact]
    public void StoneSendsTheHammerBackWithoutAFlight()
    {
        StartRound();
        StandOn(Piece("Stone"), 0.2f);
        Vector3 before = Climber.body.transform.position;
        Run("hold 0.2", "wait 1");
        Assert.Equal(State.Idle, Climber.state);
        Assert.Equal(before, Climber.body.transform.position);
    }

    [Fact]
    public void GemLandedOnFliesOffAndCountsOnce()
    {
        StartRound();
        TerrainPiece piece = Piece("Gem(Clone)");
        GameObject gem = piece.gem.gameObject;
        StandOn(piece, 0.1f);
        Run("hold 0.3", "wait 2");
        Assert.Contains("GemsText: 51", ScreenText);
        // A destroyed Unity object compares as false, so this checks the gem object is gone; the
        // count is one more than the 50 a fresh start shows.
        Assert.False(gem);
    }

    [Fact]
    public void RotationDifferenceWrapsIntoHalfATurn()
    {
        var character = new GameObject().AddComponent<Character>();
        // 90-60 gives 30; 90-(-120) gives 210, wrapped by 360 to -150; -90-120 gives -210, wrapped
        // to 150, so results stay within half a turn.
        Assert.Equal(30, character.CountRotationDiff(90, 60));
        Assert.Equal(-150, character.CountRotationDiff(90, -120));
        Assert.Equal(150, character.CountRotationDiff(-90, 120));
    }
}
