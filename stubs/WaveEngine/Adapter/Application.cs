// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using Android.App;
using Android.Views;
using WaveEngine.Common;
using WaveEngine.Common.Input;
using WaveEngine.Framework.Services;

namespace WaveEngine.Adapter
{
    /// <summary>
    /// The Android activity that hosts a WaveEngine game. The device drives it: after the activity is created,
    /// each RunFrame(elapsed) calls Initialize() the first time, then Update(elapsed) and Draw(elapsed).
    /// The Back key goes to the game (the activity does not finish on it); once the game calls
    /// WaveServices.Platform.Exit() the activity finishes (IsFinishing) and gets no more frames.
    /// </summary>
    public class Application : Activity, IApplication
    {
        private bool initialized;

        public bool FullScreen { get; set; }

        public DisplayOrientation DefaultOrientation { get; set; }

        public DisplayOrientation SupportedOrientations { get; set; }

        public int LayoutId { get; set; }

        public virtual void Initialize()
        {
        }

        public virtual void Update(TimeSpan elapsedTime)
        {
        }

        public virtual void Draw(TimeSpan elapsedTime)
        {
        }

        /// <summary>One frame of the device's loop (called by the device stand-in).</summary>
        public void RunFrame(TimeSpan elapsedTime)
        {
            if (this.IsFinishing)
            {
                return;
            }

            if (!this.initialized)
            {
                this.initialized = true;
                this.Initialize();
            }

            this.Update(elapsedTime);
            this.Draw(elapsedTime);

            if (WaveServices.Platform != null && WaveServices.Platform.ExitRequested)
            {
                this.Finish();
            }
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                if (WaveServices.Platform != null && WaveServices.Platform.ExitRequested)
                {
                    this.Finish();
                }

                return true;
            }

            return base.OnKeyDown(keyCode, e);
        }
    }
}
