/*
 * Checks the first launch, from the menu's opening state through starting a round to Escape asking
 * to quit, and that adding a terrain packet to a course with no pieces yet moves all of its pieces
 * onto the course.
 */
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void FirstLaunchOpensAnEndlessRoundOnTheTerrainPackets()
    {
        Program.Start();
        Run("wait 1");
        // The two pieces placed by hand, then every piece of the twelve packets.
        Assert.Equal(2 + 12 * 8, Level.terrainContainer.transform.childCount);
        Assert.Contains("GemsText: 50", ScreenText);
        Assert.Contains("ButtonChars: Characters", ScreenText);
        Assert.True(UI.tutorHand.activeSelf);

        Run("click ButtonStart", "wait 1");
        Assert.False(UI.logo.activeSelf);
        Assert.False(UI.tutorHand.activeSelf);
        Assert.Contains("ScoreText: 0", ScreenText);

        Run("key Escape");
        Assert.True(Player.quitRequested);
    }

    [Fact]
    public void PacketOnACourseWithNoPiecesYetMovesEveryPieceOntoTheCourse()
    {
        Program.Start();
        var course = new GameObject("Course").AddComponent<TerrainManager>();
        var packet = (GameObject)Object.Instantiate(Resources.Load("eLevel1"));
        // Run as a task with a 5 second limit, so a call that never returns fails the test instead
        // of hanging it.
        Assert.True(Task.Run(() => course.AddTerrainPacket(packet)).Wait(5000));
        // The eLevel1 packet brings two pieces onto the empty course.
        Assert.Equal(2, course.transform.childCount);
    }
}
