using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using AndroidHost;
using DBM.Scenes.GamePlay;
using DBM.Scenes.MainMenu;
using DBM.Scenes.MainMenu.Online;
using DBM.Services.AppPurchase;
using DBM.Services.PlayerInteraction;
using DBMGameModel.Logic;
using DBMGameProject.Storage;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace DBM.Tests.Online
{
    /// <summary>
    /// One game on the device stand-in, driven as a user drives it: it finds what the screen shows and taps it.
    /// Run as its own process (`dotnet DBM.Tests.dll online ROLE [CODE]`) it plays one online game and prints
    /// what the tests read: CODE, WAITING, PLAYING, MESSAGE, END.
    /// </summary>
    public class GameInstance
    {
        /// <summary>
        /// Public so tests and Main can send device commands and close it.
        /// </summary>
        public readonly Device Device;

        /// <summary>
        /// Runs at the default Speed, 1000, so the intro is passed quickly.
        /// </summary>
        public GameInstance()
        {
            this.Device = new Device(typeof(AndroidActivity).Assembly);
            this.Run("wait 3");
            this.Tap("TAP TO START");
        }

        /// <summary>
        /// args[0] is "online", args[1] the role (public, host or guest), args[2] the room code and
        /// args[3] the turn to leave at. Each printed line starts with the prefix that OnlineTests
        /// waits for.
        /// </summary>
        public static int Main(string[] args)
        {
            var game = new GameInstance();
            try
            {
                game.Speed = 1; // the menus and rooms meet in real time
                game.MarkFullGameBought();
                game.Tap("MULTIPLAYER");
                game.Tap("ok_bt"); // the first time: name and avatar
                if (args[1] == "public")
                {
                    game.Tap("WORLDWIDE");
                    game.Tap("ok_bt");
                    // At Speed 1, this allows about 60 seconds of real time for the public room to
                    // be listed.
                    game.WaitUntil(() => game.Current<WaitingPublicRoomScene>() != null, 60);
                    Console.WriteLine("WAITING");
                }
                else if (args[1] == "host")
                {
                    game.Tap("WITH FRIENDS");
                    game.Tap("NEW GAME");
                    game.Tap("ok_bt");
                    game.WaitFor("ROOM CODE:");
                    // The room's name is the code the guest types.
                    Console.WriteLine("CODE " + WaveServices.GetService<DBM.Services.Online.OnlineService>().CurrentRoom.Name);
                    // Either the game starts by itself, or an ok_bt shows that the host must tap
                    // to start it.
                    game.WaitUntil(() => game.Current<GamePlayMOScene>() != null || game.Find("ok_bt") != null, 120);
                    if (game.Current<GamePlayMOScene>() == null)
                    {
                        game.Tap("ok_bt");
                    }
                }
                else
                {
                    game.Tap("WITH FRIENDS");
                    game.Tap("ROOM CODE");
                    game.Tap("INSERT ROOM CODE"); // the code box takes the focus
                    game.Run("text " + args[2]);
                    game.Tap("ok_bt");
                }

                game.WaitUntil(() => game.Current<GamePlayMOScene>() != null, 120);
                Console.WriteLine("PLAYING");
                // The human interaction appears only some time after the scene.
                game.WaitUntil(() => game.Board.GetPlayerInteractions<HumanPlayerInteraction>().Any(), 30);
                game.Board.GetPlayerInteractions<HumanPlayerInteraction>().Single().AutoPlayMode = true; // the user plays the game's own random moves
                game.Speed = 10; // the moves come over the client's real-time service loop: far faster, the loser (who leaves at once) is gone before the other game has ended
                game.TapDone = true;
                // Without a fourth argument the game never leaves by itself.
                int leaveAtTurn = args.Length > 3 ? int.Parse(args[3], CultureInfo.InvariantCulture) : int.MaxValue;
                Console.WriteLine("END " + game.PlayToTheEnd(leaveAtTurn));
                System.Threading.Thread.Sleep(TimeSpan.FromMinutes(2)); // stays in the room until the test has the other game's end
                return 0;
            }
            finally
            {
                // Environment.Exit in PlayToTheEnd does not run this finally. That leaving game
                // ends without Close.
                game.Device.Close();
            }
        }

        public T Current<T>() where T : Scene
        {
            ScreenContext context = WaveServices.ScreenContextManager.CurrentContext;
            // Null while no screen context is current.
            return context == null ? null : context.FindScene<T>();
        }

        public GameBoard Board
        {
            // Needs a gameplay scene on screen, because Field reads the owner's type.
            get { return (GameBoard)Field(this.Current<GamePlayBaseScene>(), "gameboard"); }
        }

        public void MarkFullGameBought()
        {
            WaveServices.InAppPurchase.TestOnlyMarkPurchased(PurchaseId.MARKETFG);
            // Waits for the reload, so the next menu tap already sees the purchase.
            WaveServices.GetService<AppPurchaseService>().ReloadProducsAndUpdate().Wait();
        }

        /// <summary>Frames until the game shows its winner (the text printed) or the main menu is back.</summary>
        public string PlayToTheEnd(int leaveAtTurn, int maxSeconds = 1200)
        {
            GameBoard board = this.Board;
            string result = null;
            this.WaitUntil(() =>
            {
                if (board.NumberOfTurns >= leaveAtTurn)
                {
                    Environment.Exit(0); // the user closes the app mid-game
                }

                var done = !this.TapDone ? null : ScreenRecord.LastFrame.FirstOrDefault(e => e.EntityPath == "DoneButtonEntity" && e.DrawableType == "SpriteAtlasRenderer" && e.Opacity > 0.5f);
                // The first index sets the number of taps. It is 2 (none) without a done button, 0
                // (two taps) when the button shows "pass", and 1 (one tap) otherwise.
                for (int i = done == null ? 2 : done.Content.StartsWith("pass", StringComparison.Ordinal) ? 0 : 1; i < 2; i++)
                {
                    // the user is done building (passing asks for a second tap), away from the level up button under it
                    this.Run(Touch("tap", done.Rectangle.X + 20, done.Rectangle.Y + 20), "wait 0.5");
                }

                var message = this.Current<MessageBoxScene>();
                if (message != null)
                {
                    // Newlines are removed so the message stays on one output line, which the
                    // tests read by prefix.
                    Console.WriteLine("MESSAGE " + ((string)Field(message, "message")).Replace("\n", string.Empty));
                    this.Tap("OK");
                }

                var winner = (object)this.Current<WinnerScene>() ?? this.Current<LoseScene>();
                // The winner scene keeps the boss in "boss" and the lose scene in "winner". Both
                // give the winner's UIName, so both games print the same END.
                result = winner != null ? ((Boss)Field(winner, winner is WinnerScene ? "boss" : "winner")).UIName
                    : this.Current<MainMenuScene>() != null ? "left the game" : null;
                return result != null;
            }, maxSeconds);
            return result;
        }

        public void Run(params string[] commands)
        {
            foreach (string command in commands)
            {
                // Device output goes to stderr, keeping stdout for the lines the tests read.
                this.Device.Execute(command, Console.Error);
            }
        }

        /// <summary>A touch command (tap, down ID, move ID) at a point of the screen.</summary>
        public static string Touch(string command, float x, float y)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", command, x, y);
        }

        public ScreenRecordEntry Find(string content)
        {
            // Rich text matches when the content sits between '>' and '<'.
            return ScreenRecord.LastFrame.LastOrDefault(e => e.Opacity > 0.5f && e.Content != null
                && (e.Content == content || e.Content.Contains(">" + content + "<"))); // plain or rich text
        }

        public ScreenRecordEntry WaitFor(string content, int maxSeconds = 30)
        {
            this.WaitUntil(() => this.Find(content) != null, maxSeconds);
            return this.Find(content);
        }

        /// <summary>Taps what shows content: a text's button is the sprite beside it (sprites are placeholders).</summary>
        public void Tap(string content)
        {
            var entry = this.WaitFor(content);
            string parent = entry.EntityPath.Substring(0, Math.Max(0, entry.EntityPath.LastIndexOf('.')));
            // For a text, only a sprite that is a direct child of the text's parent counts.
            // "A.B.Sprite" matches parent "A.B", but "A.B.C.Sprite" does not. Anything else keeps
            // the entry itself.
            entry = ScreenRecord.LastFrame.FirstOrDefault(e => entry.DrawableType == "TextDrawable" && e.DrawableType == "SpriteAtlasRenderer"
                && e.EntityPath.StartsWith(parent + ".", StringComparison.Ordinal) && e.EntityPath.IndexOf('.', parent.Length + 1) < 0) ?? entry;
            this.Run(Touch("tap", entry.Rectangle.X + (entry.Rectangle.Width / 2), entry.Rectangle.Y + (entry.Rectangle.Height / 2)));
            // 1.5 seconds of game time after every tap, at the current Speed.
            this.Wait(1.5);
        }

        /// <summary>Game time runs at most this many times faster than real time in Wait, Tap and WaitUntil.</summary>
        public double Speed = 1000;

        /// <summary>The user taps the done button as soon as it shows (the autoplay user has built by then).</summary>
        public bool TapDone;

        /// <summary>
        /// maxSeconds counts game time, at ten 0.1 s steps a second. At Speed 1, 60 is about a real
        /// minute. At Speed 1000, 600 steps may run as fast as the frames allow.
        /// </summary>
        public void WaitUntil(Func<bool> condition, int maxSeconds)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 1; i <= maxSeconds * 10 && !condition(); i++)
            {
                this.Step(clock, i);
            }

            // Checked once more, so a condition met on the last step is not a timeout.
            if (!condition())
            {
                throw new TimeoutException("not seen in time; the screen:\n" + string.Join("\n", ScreenRecord.LastFrame));
            }
        }

        /// <summary>Lets game time pass (in tenths of a second).</summary>
        private void Wait(double seconds)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // Rounded to whole steps: 1.5 gives 15 steps, 0.04 gives none.
            for (int i = 1; i <= Math.Round(seconds * 10); i++)
            {
                this.Step(clock, i);
            }
        }

        /// <summary>The i-th tenth of a second of game time since the clock started, no sooner than Speed allows.</summary>
        private void Step(System.Diagnostics.Stopwatch clock, int i)
        {
            this.Run("wait 0.1");
            // The i-th step may not end before i*100/Speed real milliseconds. At Speed 10 and i =
            // 5, that is 50 ms, so after 20 ms it sleeps 30 ms.
            int ahead = (int)((i * 100 / this.Speed) - clock.ElapsedMilliseconds);
            if (ahead > 0)
            {
                System.Threading.Thread.Sleep(ahead);
            }
        }

        /// <summary>A field of the owner's type or of a base type (the game keeps its state in non-public fields).</summary>
        public static object Field(object owner, string name)
        {
            // GetField does not return a base type's private fields, so each base type is asked in
            // turn. The result is null when no type has the field.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    return field.GetValue(owner);
                }
            }

            return null;
        }
    }
}
