/*
 * Tests internet access by pinging a host taken from the DBM_PING_HOST environment variable, or a
 * default host. When the ping fails, a modal message box is shown. When the user dismisses it
 * outside the main menu, a handler pops each deactivating scene in turn until the online menu
 * scene is the one being deactivated, and then unhooks itself. The service lifecycle overrides do
 * nothing.
 */
using DBM.Scenes.MainMenu;
using DBM.Scenes.MainMenu.Online;
using System;
using WaveEngine.Common;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;

namespace DBM.Services.Online
{
    public class InternetAccessChecker : UpdatableService
    {
        protected ModalSceneService modalSceneService;

        public InternetAccessChecker()
        {
            this.modalSceneService = WaveServices.GetService<ModalSceneService>();
        }

        /// <summary>
        /// Each deactivation of another scene triggers one more pop, so the stack keeps unwinding
        /// until the online menu scene deactivates and the handler unsubscribes.
        /// </summary>
        private void ScreenContextManager_OnDesactivatingScene(Scene scene)
        {
            if (scene is MenuOnlineScene)
            {
                WaveServices.ScreenContextManager.OnDesactivatingScene -= this.ScreenContextManager_OnDesactivatingScene;
            }
            else
            {
                WaveServices.ScreenContextManager.Pop(true);
            }
        }

        public bool IsConnected()
        {
            var internetConnected = this.IsThereAnInternetConnection();
            if (!internetConnected)
            {
                // Captured before the modal is shown, so the modal itself does not affect the
                // check.
                bool isMainMenu = WaveServices.ScreenContextManager.CurrentContext.FindScene<MainMenuScene>() != null;

                var modalScene = new MessageBoxScene("Check connectivity", "There is no internet connection", () =>
                {
                    WaveServices.ScreenContextManager.Pop(true);
                    if (!isMainMenu)
                    {
                        WaveServices.ScreenContextManager.OnDesactivatingScene += this.ScreenContextManager_OnDesactivatingScene;
                    }
                });
                this.modalSceneService.ShowModalScene(modalScene, false);
            }

            return internetConnected;
        }

        public bool IsThereAnInternetConnection()
        {
            // Ping.Send blocks the calling thread until a reply or a timeout arrives.
            try
            {
                System.Net.NetworkInformation.Ping myPing = new System.Net.NetworkInformation.Ping();
                String host = Environment.GetEnvironmentVariable("DBM_PING_HOST") ?? "www.google.com";
                System.Net.NetworkInformation.PingReply reply = myPing.Send(host);
                return (reply.Status == System.Net.NetworkInformation.IPStatus.Success);
            }
            catch (Exception)
            {
                // Any exception, for example a name-resolution failure, is reported as no
                // connection.
                return false;
            }
        }

        /// <summary>
        /// No per-frame work; all checks happen in IsConnected.
        /// </summary>
        public override void Update(TimeSpan gameTime)
        {
        }

        protected override void Initialize()
        {
        }

        protected override void Terminate()
        {
        }
    }
}
