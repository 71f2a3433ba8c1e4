/*
 * Waiting screen for a public room, coordinating a shared start countdown among the players. The
 * master client starts or keeps a stopwatch timer once two or more players are in, cuts it to five
 * seconds at four players, and broadcasts the remaining time; other clients copy that time when
 * the broadcast arrives. When the stopwatch elapses, only the master sends game initialization. A
 * separate timer leaves a room still holding a single player and rejoins the public queue with the
 * same Expansions after one second. Dispose resets the stopwatch and removes both event handlers.
 */
using DBM.Factories;
using DBM.Scenes.MainMenu.Online.Entities;
using DBM.Services.Log;
using DBM.Services.Online;
using DBM.Services.StopWatchService;
using DBMGameModel.Info;
using DBMGameModel.Logic.OnlineModels;
using System;
using System.Collections.Generic;
using WaveEngine.Common.Math;
using WaveEngine.Extensions;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.MainMenu.Online
{
    public class WaitingPublicRoomScene : WaitingRoomBaseScene
    {
        /// <summary>
        /// Each scene instance draws its own delay between 20 and 29 whole seconds, since
        /// Random.Next excludes its upper bound; different clients thus tend to give up on an empty
        /// room at different times.
        /// </summary>
        private readonly TimeSpan TryChangeRoomTime = TimeSpan.FromSeconds(20 +WaveServices.Random.Next(0, 10));

        private CommonStopWatchService stopWatchService;

        private CountDownEntity countDown;

        /// <summary>
        /// The decks used to rejoin the public queue when this room is abandoned.
        /// </summary>
        public IEnumerable<GameDecks> Expansions { get; set; }

        public WaitingPublicRoomScene():
            base(null)
        { }

        protected override void CreateScene()
        {
            base.CreateScene();

            LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("Joined Room:{0}, players:{1}", onlineService.CurrentRoom.Name, this.playersInRoom));

            this.onlinePanelEntity.Title = "SEARCHING PLAYERS...";

            this.countDown = new CountDownEntity(new Vector2(1120, 960),
                Common.Layers.CustomLayers.BackAlphaLayer,
                TimeSpan.FromSeconds(10));
            this.EntityManager.Add(this.countDown);
            
            this.stopWatchService = WaveServices.GetService<CommonStopWatchService>();
            // Timers are cleared before the Elapsed handler is attached, so leftover time from an
            // earlier room does not carry over.
            this.stopWatchService.ResetAll();
            this.stopWatchService.Elapsed += this.StopWatchService_Elapsed;

            this.onlineService.OnBeginCountDown += this.onlineService_OnBeginCountDown;
            
            // Runs ChangeRoomTimer_Elapsed after TryChangeRoomTime, tied to this scene.
            WaveServices.TimerFactory.CreateTimer("ChangeRoomTimer", this.TryChangeRoomTime, this.ChangeRoomTimer_Elapsed, true, this);
        }        

        void StopWatchService_Elapsed(object sender, TimerId e)
        {         
            // Only the master client starts the game, so it is sent once per room rather than by
            // every client.
            if (this.onlineService.CurrentPlayer.IsMasterClient.Value)
            {
                this.SendGameInitialization();    
            }
        }

        private void ChangeRoomTimer_Elapsed()
        {
            // Acts only while this player is alone; with two or more players the countdown path
            // takes over instead.
            if (this.playersInRoom == 1)
            {
                this.onlineService.CloseRoom();
                this.onlineService.LeaveRoom();

                LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("Closing room, try to join public {0}", this.Expansions));

                // The rejoin waits one second after closing and leaving, giving those calls time
                // before a new public join starts.
                TaskFactory.CreateWaitTask(this, TimeSpan.FromSeconds(1))
                    .ContinueWith(() =>
                    {
                        this.onlineService.JoinPublicRoom(this.Expansions);
                    })
                    .Run();
            }
        }

        private void onlineService_OnBeginCountDown(object sender, BeginCountDownModel e)
        {
            // The master owns the countdown and already set its timer in OnRoomUpdate, so only
            // other clients adopt the broadcast time.
            if (!this.onlineService.CurrentPlayer.IsMasterClient.Value)
            {                
                this.stopWatchService.PushTimer(TimerId.WaitingJoinRoom);                
                this.stopWatchService.ForceTimerUpdate(TimerId.WaitingJoinRoom, e.RemainingTime);
            }
        }

        protected override void OnRoomUpdate()
        {
            // Zero players means this client is no longer counted in the room, so a failure
            // message is shown.
            if (this.playersInRoom == 0)
            {
                // Problems!
                this.modalSceneService.ShowModalScene(MessageBoxScene.GetMessageBoxScene("SOMETHING WENT WRONG", CreateJoinRoomResults.FailToJoinPublic));
            }
            else if (this.playersInRoom == 1)
            {
                // A player left and this one is alone again, so any running countdown is cleared.
                this.stopWatchService.ResetAll();
            }
            else if (this.onlineService.CurrentPlayer.IsMasterClient.Value)
            {
                // A zero reading means no countdown is running, so one is started; if one is
                // already running it keeps its time as more players join.
                if (this.stopWatchService.CurrentTime(TimerId.WaitingJoinRoom) == TimeSpan.Zero)
                {
                    this.stopWatchService.PushTimer(TimerId.WaitingJoinRoom);                    
                }

                if (this.playersInRoom == 4)
                {
                    // A fourth player shortens the wait to five seconds.
                    this.stopWatchService.ForceTimerUpdate(TimerId.WaitingJoinRoom, TimeSpan.FromSeconds(5));
                }

                // The master broadcasts its current remaining time on every update with two or
                // more players, so late joiners sync to it.
                var beginCountDownModel = new BeginCountDownModel() { RemainingTime = this.stopWatchService.CurrentTime(TimerId.WaitingJoinRoom) };
                this.onlineService.BeginCountDown(beginCountDownModel);

                LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("Room:{0} Timer Set To {1}, Players:{2}", this.onlineService.CurrentRoom.Name, beginCountDownModel.RemainingTime, this.playersInRoom));
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Timers are reset and both handlers removed so a later scene using the same shared
            // services is not driven by this one.
            this.stopWatchService.ResetAll();
            this.onlineService.OnBeginCountDown -= this.onlineService_OnBeginCountDown;

            this.stopWatchService.Elapsed -= this.StopWatchService_Elapsed;
        }
    }
}
