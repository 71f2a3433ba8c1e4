// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.Threading.Tasks;
using WaveEngine.Common;
using WaveEngine.Common.Helpers;

namespace WaveEngine.Framework.Services
{
    /// <summary>
    /// The device: its screen size (the host may change it with SetScreenSize), exit requests
    /// (Game.HasExited turns true) and message boxes (written to standard output).
    /// </summary>
    public class Platform : Service
    {
        public Platform()
        {
            this.ScreenWidth = 1440;
            this.ScreenHeight = 1080;
        }

        public event EventHandler<SizeEventArgs> OnScreenSizeChanged;

        public int ScreenWidth { get; private set; }

        public int ScreenHeight { get; private set; }

        internal bool ExitRequested { get; private set; }

        public void Exit()
        {
            this.ExitRequested = true;
        }

        public Task ShowMessageBoxAsync(string title, string text)
        {
            Console.WriteLine("[message box] " + title + "\n" + text);
            return Task.CompletedTask;
        }

        /// <summary>Host hook: the device's screen changed size.</summary>
        public void SetScreenSize(int width, int height)
        {
            this.ScreenWidth = width;
            this.ScreenHeight = height;
            var handler = this.OnScreenSizeChanged;
            if (handler != null)
            {
                handler(this, new SizeEventArgs(width, height));
            }
        }
    }
}
