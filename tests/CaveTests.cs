/*
 * Checks a round through a cave: play from the Cave piece swaps the surface course for the cave
 * background, with the main camera's echo filter on, and further play ends idle on the surface
 * course again, within 3 units of the entrance.
 */
using UnityEngine;
using Xunit;

public class CaveTests : GameTest
{
    [Fact]
    public void CaveEntranceLeadsIntoACavePacketWhoseSpikesThrowTheClimberBackOut()
    {
        StartRound();
        TerrainPiece piece = Piece("Cave(Clone)");
        // The entrance is read before play, as the first child of the piece's Cave object.
        Vector3 entrance = piece.GetComponentInChildren<Cave>().transform.GetChild(0).position;
        StandOn(piece, 0.5f);

        Run("hold 0.3", "wait 2");
        Assert.True(Level.caveBg.activeSelf);
        Assert.False(Level.terrainContainer.activeSelf);
        Assert.True(Camera.main.GetComponent<AudioEchoFilter>().enabled);
        Assert.True(Climber.currentSurface.GetComponent<TerrainPiece>().cave);
        Assert.Equal(State.Idle, Climber.state);

        Run("hold 1", "wait 2", "hold 1", "wait 2", "hold 1", "wait 3");
        Assert.False(Level.caveBg.activeSelf);
        Assert.True(Level.terrainContainer.activeSelf);
        Assert.False(Climber.currentSurface.GetComponent<TerrainPiece>().cave);
        Assert.Equal(State.Idle, Climber.state);
        Assert.True(Vector3.Distance(entrance, Climber.body.transform.position) < 3);
    }
}
