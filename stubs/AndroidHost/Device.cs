// Stand-in for the Android device, written from the game's calls.
//
// `dotnet run --project stubs/AndroidHost` does Android's part in running the game and no more: it creates the
// game's activity marked [Activity(MainLauncher = true)], runs OnCreate and OnResume, drives its frames at 60 per
// second of game time (the first frame initializes the game), gives it the window focus, then reads commands
// from standard input, one a line (see the README):
//   screen                  each visible thing of the last frame (not empty texts, not fully transparent ones):
//                           entity path, drawable, text or sprite, rectangle
//   tap X Y                 a finger down and up at X Y (screen = virtual screen, 1440x1080)
//   drag X1 Y1 X2 Y2        a finger down at X1 Y1, moved to X2 Y2, up
//   down ID X Y / move ID X Y / up ID    one finger at a time
//   text WORDS              WORDS into the focused text box (as the keyboard's input dialog gives them)
//   key back                the Back key, through the activity's OnKeyDown
//   wait SECONDS            frames for that much game time
//   pause / resume          the activity's OnPause / OnResume (a paused activity gets no frames, touches or keys)
//   quit                    closes the activity
// Frames run only as the commands say. When the game exits (the activity finishes) or the input ends, the
// activity is paused and destroyed, as Android does, and the program ends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Views;
using WaveEngine.Common.Math;
using WaveEngine.Components.UI;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace AndroidHost
{
    public class Device
    {
        private const int TapFrames = 6;
        private const int DragSteps = 20;
        private static readonly TimeSpan FrameTime = TimeSpan.FromSeconds(1.0 / 60);
        private static readonly Dictionary<string, int> Numbers = new Dictionary<string, int>
        {
            { "screen", 0 }, { "tap", 2 }, { "drag", 4 }, { "down", 3 }, { "move", 3 }, { "up", 1 },
            { "wait", 1 }, { "pause", 0 }, { "resume", 0 }, { "quit", 0 },
        };

        private readonly WaveEngine.Adapter.Application activity;
        private bool paused;

        /// <summary>Launches the MainLauncher activity of the app: create, resume, first frame, window focus.</summary>
        public Device(Assembly app)
        {
            Type launcher = app.GetTypes().First(t => t.GetCustomAttributes(typeof(ActivityAttribute), false)
                .Cast<ActivityAttribute>().Any(a => a.MainLauncher));
            this.activity = (WaveEngine.Adapter.Application)Activator.CreateInstance(launcher);
            this.activity.PerformCreate(null);
            this.activity.PerformResume();
            this.RunFrames(1);
            this.activity.OnWindowFocusChanged(true);
        }

        /// <summary>True once the activity is closed (the game exited, or quit).</summary>
        public bool HasEnded { get; private set; }

        public static void Main()
        {
            var device = new Device(Assembly.Load("DBM"));
            string line;
            while (!device.HasEnded && (line = Console.ReadLine()) != null)
            {
                device.Execute(line, Console.Out);
            }

            device.Close();
        }

        /// <summary>Runs one command line; what it prints goes to output.</summary>
        public void Execute(string line, TextWriter output)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || this.HasEnded)
            {
                return;
            }

            if (this.paused && words[0] != "screen" && words[0] != "wait" && words[0] != "resume" && words[0] != "quit")
            {
                output.WriteLine("the activity is paused: resume first");
                return;
            }

            if (words[0] == "text")
            {
                TextBox box = TextBox.Focused;
                if (box == null)
                {
                    output.WriteLine("no text box has the focus");
                    return;
                }

                box.Entity.FindComponent<TextBoxBehavior>().EnterText(line.TrimStart().Substring(4).Trim());
                this.RunFrames(1);
                return;
            }

            if (words[0] == "key" && words.Length == 2 && words[1] == "back")
            {
                this.activity.OnKeyDown(Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back));
                this.RunFrames(1);
                return;
            }

            int count;
            float[] n = new float[words.Length - 1];
            bool parsed = true;
            for (int i = 0; i < n.Length; i++)
            {
                parsed &= float.TryParse(words[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i]);
            }

            if (!Numbers.TryGetValue(words[0], out count) || count != n.Length || !parsed)
            {
                output.WriteLine("unknown command: " + line.Trim());
                return;
            }

            Input input = WaveServices.Input;
            switch (words[0])
            {
                case "screen":
                    foreach (ScreenRecordEntry entry in ScreenRecord.LastFrame.Where(e => e.Opacity > 0 && e.Content != string.Empty))
                    {
                        output.WriteLine(entry);
                    }

                    break;
                case "tap":
                    input.TouchDown(0, new Vector2(n[0], n[1]));
                    this.RunFrames(TapFrames);
                    input.TouchUp(0);
                    this.RunFrames(1);
                    break;
                case "drag":
                    input.TouchDown(0, new Vector2(n[0], n[1]));
                    this.RunFrames(1);
                    for (int i = 1; i <= DragSteps; i++)
                    {
                        float t = (float)i / DragSteps;
                        input.TouchMove(0, new Vector2(n[0] + ((n[2] - n[0]) * t), n[1] + ((n[3] - n[1]) * t)));
                        this.RunFrames(1);
                    }

                    input.TouchUp(0);
                    this.RunFrames(1);
                    break;
                case "down":
                    input.TouchDown((int)n[0], new Vector2(n[1], n[2]));
                    this.RunFrames(1);
                    break;
                case "move":
                    input.TouchMove((int)n[0], new Vector2(n[1], n[2]));
                    this.RunFrames(1);
                    break;
                case "up":
                    input.TouchUp((int)n[0]);
                    this.RunFrames(1);
                    break;
                case "wait":
                    this.RunFrames((int)Math.Round(n[0] * 60));
                    break;
                case "pause":
                    if (!this.paused)
                    {
                        this.paused = true;
                        this.activity.PerformPause();
                    }

                    break;
                case "resume":
                    if (this.paused)
                    {
                        this.paused = false;
                        this.activity.PerformResume();
                    }

                    break;
                case "quit":
                    this.Close();
                    break;
            }
        }

        /// <summary>Pauses (if it runs) and destroys the activity, as Android does when it finishes.</summary>
        public void Close()
        {
            if (this.HasEnded)
            {
                return;
            }

            this.HasEnded = true;
            if (!this.paused)
            {
                this.activity.PerformPause();
            }

            this.activity.PerformDestroy();
        }

        /// <summary>Frames of game time; a paused activity gets none, a finished one is closed.</summary>
        private void RunFrames(int frames)
        {
            for (int i = 0; i < frames && !this.paused && !this.activity.IsFinishing; i++)
            {
                this.activity.RunFrame(FrameTime);
            }

            if (this.activity.IsFinishing)
            {
                this.Close();
            }
        }
    }
}
