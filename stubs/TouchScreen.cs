// Stand-in for the phone's touch screen and keyboard, part of the player loop: it reads one command
// a line and runs the frames it takes.
//   hold S      press in the lower screen, run S seconds, release
//   press       press in the lower screen (one frame)     release   lift the finger (one frame)
//   drag DX S   press mid-screen, move DX pixels sideways over S seconds, release
//   click NAME  tap the active, interactable button on the object named NAME: a touch in the top strip,
//               lifted in the frame the button fires
//   type NAME T put the text T in the input field on the object named NAME (the on-screen keyboard)
//   key NAME    press and release a key (a KeyCode name, such as Escape or Space)
//   wait S      run S seconds
//   screen      print every active text on screen
//   quit        end the run
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class TouchScreen
    {
        static readonly Vector3 lowerScreen = new Vector3(540, 480, 0);

        public static void Run(TextReader input)
        {
            string line;
            while (!Player.quitRequested && (line = input.ReadLine()) != null)
                Execute(line);
        }

        public static void Execute(string command)
        {
            string[] words = command.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            try
            {
                switch (words[0])
                {
                    case "hold":
                        Input.SetTouch(true, lowerScreen);
                        Player.Run(Seconds(words[1]));
                        Input.SetTouch(false, lowerScreen);
                        Player.Frame();
                        break;
                    case "press":
                        Input.SetTouch(true, lowerScreen);
                        Player.Frame();
                        break;
                    case "release":
                        Input.SetTouch(false, Input.mousePosition);
                        Player.Frame();
                        break;
                    case "drag":
                        Drag(Seconds(words[1]), Seconds(words[2]));
                        break;
                    case "click":
                        Click(command.Trim().Substring(6));
                        break;
                    case "type":
                        Type(words[1], words.Length > 2 ? words[2] : "");
                        break;
                    case "key":
                        var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                        Input.SetKey(key, true);
                        Player.Frame();
                        Input.SetKey(key, false);
                        Player.Frame();
                        break;
                    case "wait":
                        Player.Run(Seconds(words[1]));
                        break;
                    case "screen":
                        foreach (string line in ScreenTexts()) Console.WriteLine(line);
                        break;
                    case "quit":
                        Player.quitRequested = true;
                        break;
                    default:
                        Console.WriteLine("[touch] unknown command: " + words[0]);
                        break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                Console.WriteLine("[touch] cannot read: " + command);
            }
        }

        static float Seconds(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static void Drag(float dx, float seconds)
        {
            var at = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            Input.SetTouch(true, at);
            Player.Frame();
            int frames = Math.Max(1, (int)Math.Round(seconds * 60));
            for (int i = 0; i < frames; i++)
            {
                at.x += dx / frames;
                Input.SetTouch(true, at);
                Player.Frame();
            }
            Input.SetTouch(false, at);
            Player.Frame();
        }

        static void Click(string name)
        {
            var at = new Vector3(Screen.width / 2, Screen.height * 0.95f, 0);
            Input.SetTouch(true, at);
            Player.Frame();
            Input.SetTouch(false, at);
            List<Button> found = Find<Button>(name);
            string why = found.Count == 0 ? "there is no button named " + name : null;
            foreach (Button b in found)
            {
                why = b.Tap();
                if (why == null) break;
                why = "button " + name + " " + why;
            }
            if (why != null) Console.WriteLine("[touch] " + why);
            Player.Frame();
        }

        static void Type(string name, string text)
        {
            foreach (InputField field in Find<InputField>(name))
                if (field.gameObject.activeInHierarchy)
                {
                    field.text = text;
                    return;
                }
            Console.WriteLine("[touch] there is no active input field named " + name);
        }

        static List<T> Find<T>(string name)
        {
            var found = new List<T>();
            foreach (GameObject root in Player.roots.ToArray())
                Collect(root, name, found);
            return found;
        }

        static void Collect<T>(GameObject go, string name, List<T> found)
        {
            if (go.isAsset) return;
            if (go.name == name) found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children)
                Collect(child.gameObject, name, found);
        }

        // What the renderer stand-in shows: every active text, with the name of its object.
        public static List<string> ScreenTexts()
        {
            var lines = new List<string>();
            foreach (GameObject root in Player.roots.ToArray())
                CollectTexts(root, lines);
            return lines;
        }

        static void CollectTexts(GameObject go, List<string> lines)
        {
            if (go.isAsset || !go.activeInHierarchy) return;
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled && text.text != "") lines.Add(go.name + ": " + text.text);
            TextMesh mesh = go.GetComponent<TextMesh>();
            if (mesh != null && mesh.text != "") lines.Add(go.name + ": " + mesh.text);
            foreach (Transform child in go.transform.children)
                CollectTexts(child.gameObject, lines);
        }
    }
}
