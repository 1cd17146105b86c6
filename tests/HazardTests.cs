/*
 * Stands the climber near or on each hazard and plays it out: the listed hazards end the round and
 * leave the camera without a character; a hammer swing kills an eagle or breaks an icicle without
 * dying and is counted in prefs; an icicle death on breaking ice keeps the second chance open; and
 * an icicle that reaches the ground counts as avoided.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class HazardTests : GameTest
{
    // Where the climber stands (the piece holding `what`, moved on by `offset`, at t along its
    // top) and how it plays from there.
    [Theory]
    [InlineData("Spikes", -1, 0.8f, "hold 0.5", "wait 2")]
    [InlineData("Eagle", -1, 0.8f, "hold 0.5", "wait 2", "hold 0.2", "wait 2")]
    [InlineData("Danger", -1, 0.8f, "hold 0.4", "wait 8")]
    [InlineData("Avalanche", -1, 0.8f, "hold 0.4", "wait 4")]
    [InlineData("Volcano", 0, 0.3f, "wait 6")]
    [InlineData("BreakingIce", 0, 0.1f, "hold 0.2", "wait 7")]
    public void HazardEndsTheRound(string what, int offset, float t, params string[] play)
    {
        StartRound();
        // An offset of -1 stands the climber on the piece before the hazard's, at 0.8 along its
        // top; Volcano and BreakingIce start on their own piece.
        StandOn(Piece(what, offset), t);
        Run(play);
        Assert.Equal(State.Dead, Climber.state);
        Assert.Null(Camera.main.GetComponent<CameraManager>().mainCharacter);
    }

    [Theory]
    [InlineData("Eagle", "ach0", "hold 0.6", "wait 3")]
    [InlineData("Danger", "iciclesDestroyed", "wait 3.1", "hold 1.5", "wait 3")]
    public void SwungHammerKillsAndCounts(string what, string counter, params string[] play)
    {
        StartRound();
        StandOn(Piece(what, -1), 0.8f);
        Run("hold 0.5", "wait 2");
        Run(play);
        // Prefs start empty in each test's own folder, so 1 means this swing was counted exactly
        // once.
        Assert.Equal(1, ObscuredPrefs.GetInt(counter));
        Assert.NotEqual(State.Dead, Climber.state);
    }

    // Killed on the ice by an icicle, the climber is not killed again when the ice breaks.
    [Fact]
    public void IceThatBreaksUnderTheDeadClimberLeavesTheSecondChanceOpen()
    {
        StartRound();
        StandOn(Piece("BreakingIce"), 0.1f);
        Run("hold 0.2", "wait 2");
        Object.Instantiate(Level.prefabIcicle).transform.position = Climber.body.transform.position;
        Run("wait 5");
        Assert.True(Level.buttonSecondChance.activeSelf);
        Assert.False(UI.panelEnd.activeSelf);
    }

    [Fact]
    public void IcicleThatReachesTheGroundCountsAsAvoided()
    {
        StartRound();
        StandOn(Piece("Danger", -1), 0.8f);
        Run("hold 0.4", "wait 2", "hold 1", "wait 6");
        Assert.Equal(1, ObscuredPrefs.GetInt("iciclesAvoided"));
        // Both counters are checked, so an icicle that lands counts as avoided and not as
        // destroyed.
        Assert.Equal(0, ObscuredPrefs.GetInt("iciclesDestroyed"));
        Assert.Equal(State.Idle, Climber.state);
    }
}
