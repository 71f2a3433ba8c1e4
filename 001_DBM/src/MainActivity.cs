/*
 * Android host for the game: a landscape, full-screen, single-task activity that handles
 * orientation and screen size changes itself instead of being recreated. OnCreate sets up Xamarin
 * Insights and logs unhandled Android exceptions through LogService. Initialize creates the Game
 * and keeps the screen on, and Update and Draw forward each frame to it. Pause and resume
 * deactivate or reactivate the game and its online service, and the Back key is routed to the
 * scenes of the current screen context.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using WaveEngine.Adapter;

using DBM.Common;
using DBM.Services;
using Xamarin;
using DBM.Services.Log;
using WaveEngine.Common.Input;
using WaveEngine.Framework.Services;
using WaveEngine.Extensions;

namespace DBM
{
	[Activity (
		Label = "Boss Monster",
        Icon = "@drawable/icon",
		ScreenOrientation = ScreenOrientation.Landscape,
	    MainLauncher = true,
	    LaunchMode = LaunchMode.SingleTask,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize
	)]
    public class AndroidActivity : WaveEngine.Adapter.Application
    {
        /// <summary>
        /// Limits the game to full-screen landscape on either side; LayoutId selects the Main
        /// layout resource.
        /// </summary>
        public AndroidActivity()
        {
            this.FullScreen = true;
            base.DefaultOrientation = DisplayOrientation.LandscapeLeft;
            base.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;
            this.LayoutId = Resource.Layout.Main;
        }


        /// <summary>
        /// On gaining focus, ORs low-profile and hide-navigation into the current system UI flags,
        /// plus two more flags on KitKat and later, so flags already set are kept.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            if (hasFocus)
            {
                int uiOptions = (int)this.Window.DecorView.SystemUiVisibility;
                uiOptions |= (int)SystemUiFlags.LowProfile;
                uiOptions |= (int)SystemUiFlags.HideNavigation;
                if ((int)Android.OS.Build.VERSION.SdkInt >= (int)Android.OS.BuildVersionCodes.Kitkat)
                {
                    uiOptions |= 2048;
                    uiOptions |= 4096;
                }
                this.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)uiOptions;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Requested before base.OnCreate, since Android requires window features to be
            // requested before content is set.
            RequestWindowFeature(WindowFeatures.NoTitle);
			base.OnCreate (savedInstanceState);

            // Initialize the properties for Xamarin Insights.
            Xamarin.Insights.Initialize(Game.XAMARIN_INSIGHTS_KEY, this.ApplicationContext);
            Xamarin.Insights.ForceDataTransmission = true;

            // Handle all the uncatched exceptions.
            AndroidEnvironment.UnhandledExceptionRaiser += (sender, e) =>
            {
                LogService.Instance.LogException(e.Exception);
            };
		}

        public override void Initialize()
        {
            // Create and initialize the game instance
            this.game = new Game();
            this.game.Initialize(this);

            // Keeps the display from sleeping while the activity's window is shown.
            this.Window.AddFlags(WindowManagerFlags.KeepScreenOn);
        }

        public override void Update(TimeSpan elapsedTime)
        {
            this.game.UpdateFrame(elapsedTime);
        }

        public override void Draw(TimeSpan elapsedTime)
        {
            this.game.DrawFrame(elapsedTime);
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // 'Back' key is pressed
            if (keyCode == Keycode.Back)
            {
                if (WaveServices.Platform != null)
                {
                    if (WaveServices.ScreenContextManager != null && 
                        WaveServices.ScreenContextManager.CurrentContext != null)
                    {
                        // Every DBMBaseScene in the current context gets NavigatedBack, but the
                        // loop stops once the game has exited; with no current context the app
                        // exits instead. The base handler still runs for every key, Back included.
                        foreach(var scene in WaveServices.ScreenContextManager.CurrentContext.GetScenes<DBMBaseScene>())
                        {
                            scene.NavigatedBack();

                            if (this.game != null && this.game.HasExited)
                                break;
                        }
                    }
                    else
                    {
                        WaveServices.Platform.Exit();
                    }
                }
            }

            return base.OnKeyDown(keyCode, e);
        }

        protected override void OnPause()
        {
            // The null check covers pause before Initialize has created the game; the game is
            // deactivated and online marked suspended before base.OnPause.
            if (this.game != null)
            {
                this.game.OnDeactivated();
                this.game.OnlineSuspend(true);
            }

            base.OnPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (this.game != null)
            {
                // Mirrors OnPause after base.OnResume, and first reapplies the full-screen UI
                // flags by calling OnWindowFocusChanged(true).
                this.OnWindowFocusChanged(true);
                this.game.OnActivated();
                this.game.OnlineSuspend(false);
            }
        }

        #region Fields
        private Game game;
        #endregion
    }
}
