/*
 * Asks the player to confirm quitting, reusing the two-button layout of MessageBoxScene by filling
 * its fields in the constructor. CANCEL goes through NavigatedBack. QUIT leaves gameplay or exits
 * the application, depending on isFromGamePlay.
 */
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using DBM.Common;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using DBM.Scenes.GamePlay;

namespace DBM.Scenes.MainMenu
{
    public class QuitGameScene : MessageBoxScene
    {
        private bool isFromGamePlay;

        public QuitGameScene(bool isFromGamePlay) : base()
        {
            this.isFromGamePlay = isFromGamePlay;
            
            this.isInfoType = false;
            this.title = "QUIT GAME?";
            this.message = "ARE YOU SURE YOU WANT TO " + CustomColors.GetRTFColorString("QUIT?", CustomColors.GoldColor);
            this.cancelAction = () => { this.NavigatedBack(); };
            this.quitAction = () =>
            {
                if (this.isFromGamePlay)
                    GamePlayBaseScene.LeaveGameplayScene();
                else
                    WaveServices.Platform.Exit();
            };
        }

        /// <summary>
        /// Replaces the base order of callbacks: from gameplay only this modal closes; otherwise
        /// the top screen context is popped.
        /// </summary>
        public override void NavigatedBack()
        {
            if (this.isFromGamePlay)
                this.CloseScene();
            else
                WaveServices.ScreenContextManager.Pop(true);
        }
    }
}
