using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the program afresh: the engine stand-in reset, its prefs in a new folder, and
// what the program prints kept for the test to read.
public abstract class GameTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    protected readonly StringWriter output = new StringWriter();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
        Console.SetOut(output);
        Debug.quiet = true;
        Player.Reset();
        UnityEngine.Random.InitState(7);
    }

    // No script throws along the way.
    public void Dispose()
    {
        int exceptions = Player.exceptionCount;
        Player.Reset();
        Console.SetOut(console);
        if (Directory.Exists(data)) Directory.Delete(data, true);
        Assert.Equal(0, exceptions);
    }

    protected static LevelManager Level { get { return Camera.main.GetComponent<LevelManager>(); } }
    protected static UIManager UI { get { return Camera.main.GetComponent<UIManager>(); } }
    protected static Character Climber { get { return Level.character; } }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands) TouchScreen.Execute(command);
    }

    protected static string ScreenText { get { return string.Join("\n", TouchScreen.ScreenTexts()); } }

    // The first piece of the course of the given type, or holding an object of the given name,
    // and the piece `offset` places further on.
    protected static TerrainPiece Piece(string what, int offset = 0)
    {
        Transform course = Level.terrainContainer.transform;
        for (int i = 0; i < course.childCount; i++)
        {
            var piece = course.GetChild(i).GetComponent<TerrainPiece>();
            if (piece == null) continue;
            bool holds = piece.type.ToString() == what;
            for (int k = 0; k < piece.transform.childCount; k++)
                holds |= piece.transform.GetChild(k).name == what;
            if (holds) return course.GetChild(i + offset).GetComponent<TerrainPiece>();
        }
        return null;
    }

    // Puts the climber, standing, on a piece's top edge (t from its low end at 0 to its top at 1),
    // and lets the course around it show.
    protected static void StandOn(TerrainPiece piece, float t)
    {
        Climber.body.transform.position = piece.transform.TransformPoint(Assets.Surface(piece, t));
        Climber.ToDefState();
        Run("wait 0.5");
    }

    // The game as its start command opens it, with the round started.
    protected static void StartRound()
    {
        Program.Start();
        Run("wait 1", "click ButtonStart", "wait 1");
    }
}
