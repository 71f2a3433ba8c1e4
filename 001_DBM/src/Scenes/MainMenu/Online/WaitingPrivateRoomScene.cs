/*
 * Waiting screen for a private room joined by code. On top of the shared waiting-room base it logs
 * the join, titles the panel, shows the room code and adds an OK button. Only the master client
 * adjusts the OK button as players come and go: it fades in once more than one player is present
 * and fades out otherwise. Tapping OK logs the player and sends the game initialization through
 * the base class.
 */
using DBM.Common.Entities;
using DBM.Factories;
using DBM.Scenes.MainMenu.Online.Entities;
using DBM.Services.Log;
using DBM.Services.Online;
using DBMGameModel.Info;
using WaveEngine.Common.Math;
using WaveEngine.Extensions;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.MainMenu.Online
{
    public class WaitingPrivateRoomScene : WaitingRoomBaseScene
    {
        private string roomCode;

        private ButtonBaseEntity okButton;

        /// <summary>
        /// The forced boss and random seed are passed straight to the base scene; both are
        /// optional.
        /// </summary>
        public WaitingPrivateRoomScene(string roomCode, BossInfo forcedBoss = null,int? forcedRandomSeed = null) : base(forcedBoss,forcedRandomSeed)
        {
            this.roomCode = roomCode;
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("Joined Room:{0}, players:{1}", onlineService.CurrentRoom.Name, this.playersInRoom));

            this.onlinePanelEntity.Title = "WAITING FRIENDS...";

            RoomCodeEntity roomCodeEntity = new RoomCodeEntity(this.roomCode,
                new Vector2(150, 950));

            this.EntityManager.Add(roomCodeEntity);

            this.okButton = ControlsFactory.CreateOkButton(150, 120,true);
            // Tapping OK starts the match at once through the base class, without the public
            // countdown.
            okButton.ButtonTap += this.WaitingPrivateRoomScene_TouchReleased;

            this.EntityManager.Add(this.okButton);
        }

        private void WaitingPrivateRoomScene_TouchReleased(object sender, System.EventArgs e)
        {
            LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("Player:{0} pressed OK", this.onlineService.CurrentPlayer.Id));

            this.SendGameInitialization();
        }

        /// <summary>
        /// Non-master clients leave the button as it is on every room update.
        /// </summary>
        protected override void OnRoomUpdate()
        {
            if (this.onlineService.CurrentPlayer.IsMasterClient.Value)
            {
                this.UpdateOkButtonVisibility();
            }
        }        

        private void UpdateOkButtonVisibility()
        {
            if (this.playersInRoom > 1)
            {
                // The IsEnable checks avoid restarting a fade that already reached the wanted
                // state.
                if (!this.okButton.IsEnable)
                    this.okButton.FadeInTask().Run();
            }
            else
            {
                if (this.okButton.IsEnable)
                    this.okButton.FadeOutTask().Run();
            }
        }
    }
}
