// The host's part of the program: it registers the assets and the two scenes, loads the game
// scene and runs the player loop on touch-screen commands read from standard input, or from the
// file named as the argument.
//   --seed N    seeds the engine's random numbers, so a run can be repeated
//   --promo     the cross-promotion SDK has a square to promote
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Start()
    {
        Player.Build(Assets.Register);
        Player.RegisterScene("GamePlayScene", GamePlayScene.Build);
        Player.RegisterScene("CharSelectorScene", CharSelectorScene.Build);
        Player.LoadScene("GamePlayScene");
    }

    public static void Main(string[] args)
    {
        TextReader input = Console.In;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[++i]));
            else if (args[i] == "--promo")
                GPCManager.MakeSquareReady(new GPCPlacement.SquareInfos { title = "Play next", app_name = "Cliff Runner", button = "Get", video_url = "promo.mp4", exclamation = true });
            else input = File.OpenText(args[i]);
        }
        Start();
        TouchScreen.Run(input);
    }
}
