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

    public void Dispose()
    {
        Player.Reset();
        Console.SetOut(console);
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }

    protected static LevelManager Level { get { return Camera.main.GetComponent<LevelManager>(); } }
    protected static UIManager UI { get { return Camera.main.GetComponent<UIManager>(); } }
    protected static Character Climber { get { return Level.character; } }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands) TouchScreen.Execute(command);
    }

    protected static string ScreenText { get { return string.Join("\n", TouchScreen.ScreenTexts()); } }

    // The game as its start command opens it, with the round started.
    protected static void StartRound()
    {
        Program.Start();
        Run("wait 1", "click ButtonStart", "wait 1");
    }
}
