// Stand-in for the Unity player (no such program here): loads the scene, runs its frames, shows the UI as text and takes commands from stdin.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace UnityPlayer
{
    public static class Program
    {
        /// <summary>
        /// Each frame is a fixed thirtieth of a second here, whereas the Unity player advances time
        /// by what really elapsed.
        /// </summary>
        private const float FrameTime = 1f / 30f;

        private const string Help =
            "Commands (one a line):\n" +
            "  show             print the screen: IMGUI controls as g<N>, uGUI buttons as b<N>, things to press as p<N>, visible texts\n" +
            "  wait [N]         run N frames (1 if left out)\n" +
            "  gui N|LABEL      click IMGUI button or toggle g<N> (or the one showing LABEL)\n" +
            "  type N TEXT      type TEXT into IMGUI text field g<N>\n" +
            "  button N|LABEL   click uGUI button b<N> (or the one showing LABEL)\n" +
            "  press N          press on p<N> (a deck on the deck list)\n" +
            "  input NAME TEXT  type TEXT into the uGUI input field NAME (\\n for a new line)\n" +
            "  choose NAME N    pick option N of the uGUI dropdown NAME\n" +
            "  toggle NAME on|off  set the uGUI toggle NAME\n" +
            "  key K [K ...]    hold keys for one frame (KeyCode names: key LeftControl LeftShift D)\n" +
            "  until-end [N]    run frames until the match ends (at most N, 20000 if left out)\n" +
            "  help, quit";

        private const string Options =
            "Options: --replay FILE (a replay to play back), --version-server URL (default https://nr.server.example:5000),\n" +
            "  --netrunnerdb URL (default https://netrunnerdb.com)";

        private static bool sQuitting;

        public static int Main(string[] args)
        {
            var root = FindProjectRoot();
            // Unity sets these paths itself and they can't be assigned there; here they point into
            // the source tree above the working directory or the program, and persistent data goes
            // under the system temp folder.
            Application.streamingAssetsPath = Path.Combine(root, "src", "Assets", "StreamingAssets");
            Resources.RootPath = Path.Combine(root, "src", "Assets", "Resources");
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "NetrunnerPlayer");
            Directory.CreateDirectory(Application.persistentDataPath);

            if (args.Length % 2 != 0)
            {
                Console.WriteLine(Options);
                return 2;
            }
            for (var i = 0; i < args.Length; i += 2)
            {
                var value = args[i + 1];
                switch (args[i])
                {
                    case "--replay":
                        SceneBuilder.ReplayToPlayBack = Newtonsoft.Json.JsonConvert.DeserializeObject<Replay>(File.ReadAllText(value));
                        break;
                    case "--version-server":
                        SceneBuilder.VersionServerUrl = value.TrimEnd('/');
                        break;
                    case "--netrunnerdb":
                        SceneBuilder.NetrunnerDbUrl = value.TrimEnd('/');
                        break;
                    default:
                        Console.WriteLine(Options);
                        return 2;
                }
            }
            Application.quitting += () => sQuitting = true;
            Host.SceneBuilder = SceneBuilder.Build;
            Host.LoadScene(0);
            Host.RunFrame(FrameTime);

            var screen = new TextScreen();
            Console.WriteLine(Help);
            string line;
            while (!sQuitting && (line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#"))
                {
                    continue;
                }

                Console.WriteLine("> " + line.Trim());
                switch (words[0])
                {
                    case "quit":
                        return 0;
                    case "help":
                        Console.WriteLine(Help);
                        break;
                    case "show":
                        screen.Print();
                        break;
                    case "wait":
                        RunFrames(words.Length > 1 ? int.Parse(words[1]) : 1);
                        break;
                    case "gui":
                        var label = string.Join(" ", words.Skip(1));
                        var control = GUIRecorder.Controls.FirstOrDefault(c => c.Text == label);
                        var index = control?.Index ?? (int.TryParse(label, out var number) ? number : -1);
                        Report(GUIRecorder.Click(index), "no IMGUI button or toggle " + label);
                        RunFrames(1);
                        break;
                    case "type":
                        Report(GUIRecorder.SetText(int.Parse(words[1]), string.Join(" ", words.Skip(2))), "no IMGUI text field g" + words[1]);
                        RunFrames(1);
                        break;
                    case "button":
                        Report(Deliver(() => screen.ClickButton(string.Join(" ", words.Skip(1)))), "no enabled uGUI button " + string.Join(" ", words.Skip(1)));
                        RunFrames(1);
                        break;
                    case "press":
                        Report(Deliver(() => screen.Press(int.Parse(words[1]))), "nothing to press at p" + words[1]);
                        RunFrames(1);
                        break;
                    case "input":
                        Report(Deliver(() => screen.SetInput(words[1], string.Join(" ", words.Skip(2)).Replace("\\n", "\n"))), "no input field " + words[1]);
                        RunFrames(1);
                        break;
                    case "choose":
                        Report(Deliver(() => screen.Choose(words[1], int.Parse(words[2]))), "no dropdown " + words[1]);
                        RunFrames(1);
                        break;
                    case "toggle":
                        Report(Deliver(() => screen.SetToggle(words[1], words.Length > 2 && words[2] == "on")), "no enabled toggle " + words[1]);
                        RunFrames(1);
                        break;
                    case "key":
                        var keys = words.Skip(1).Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToList();
                        keys.ForEach(k => Input.SetKey(k, true));
                        RunFrames(1);
                        keys.ForEach(k => Input.SetKey(k, false));
                        break;
                    case "until-end":
                        var frames = RunUntilMatchEnds(words.Length > 1 ? int.Parse(words[1]) : 20000);
                        Console.WriteLine($"{frames} frames; match {(TextScreen.MatchHasEnded() ? "ended" : "still going")}");
                        break;
                    default:
                        Console.WriteLine("unknown command; try help");
                        break;
                }
            }
            if (sQuitting)
            {
                Console.WriteLine("Application.Quit: the player ends");
            }
            return 0;
        }

        /// <summary>
        /// Frames run only when a command asks for them; the Unity player runs frames without
        /// pause.
        /// </summary>
        private static void RunFrames(int count)
        {
            for (var i = 0; i < count && !sQuitting; i++)
            {
                Host.RunFrame(FrameTime);
            }
        }

        private static int RunUntilMatchEnds(int maxFrames)
        {
            var frames = 0;
            while (frames < maxFrames && !TextScreen.MatchHasEnded())
            {
                Host.RunFrame(FrameTime);
                frames++;
            }
            return frames;
        }

        // As Unity's event system does, an exception thrown by a handler that the input reaches is logged and the player goes on.
        private static bool Deliver(Func<bool> input)
        {
            try
            {
                return input();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return true;
            }
        }

        private static void Report(bool done, string failure)
        {
            if (!done)
            {
                Console.WriteLine(failure);
            }
        }

        private static string FindProjectRoot()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (File.Exists(Path.Combine(dir.FullName, "Netrunner.sln")))
                    {
                        return dir.FullName;
                    }
                }
            }
            return Directory.GetCurrentDirectory();
        }
    }
}
