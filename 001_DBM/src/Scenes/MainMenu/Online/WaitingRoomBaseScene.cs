/*
 * Abstract base for online waiting-room scenes. It draws the background, logo, back button and a
 * player panel, then listens to the online service for room updates, game start and disconnects.
 * Each room update recounts players, plays a ready sound when the count rises to more than one,
 * refreshes the panel and then calls the subclass's OnRoomUpdate. A subclass calls
 * SendGameInitialization to close the room, settle a random seed, deal one distinct boss per
 * player, send that setup and move to gameplay. The OnGameInitialization handler moves to gameplay
 * with a received setup. Handlers are attached in CreateScene and detached in End.
 */
using System;
using DBM.Common;
using DBM.Factories;
using static DBM.Resources.Audio;
using static DBM.Resources.Sprites;
using Sprites = DBM.Resources.Sprites;
using DBM.Scenes.GamePlay;
using DBM.Scenes.MainMenu.Online.Entities;
using DBM.Services;
using DBM.Services.Online;
using DBMGameModel;
using DBMGameModel.Info;
using DBMGameModel.Logic.OnlineModels;
using DBMGameProject.Storage;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common.Graphics;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.MainMenu.Online
{
    public abstract class WaitingRoomBaseScene : DBMMenuBaseScene
    {
        protected OnlineService onlineService;
        protected OnlinePanelEntity onlinePanelEntity;
        /// <summary>
        /// Player count from the previous room update, compared with the next count to detect
        /// arrivals.
        /// </summary>
        protected int playersInRoom;
        public TimeSpan TimeOut { get => TimeSpan.FromSeconds(5); }
        private Entity smallLogo;
        /// <summary>
        /// Optional boss that SendGameInitialization hands to the first player in the room.
        /// </summary>
        private BossInfo forcedBoss;
        private int? forcedRandomSeed;
        /// <summary>
        /// Set on the first handled disconnect so later ones don't repeat the connectivity check.
        /// It is not reset in this class.
        /// </summary>
        private bool showDisconnect;
        private InternetAccessChecker internetChecker;

        public WaitingRoomBaseScene(BossInfo forcedBoss = null, int? forcedRandomSeed = null)
        {
            this.forcedBoss = forcedBoss;
            this.forcedRandomSeed = forcedRandomSeed;
            onlineService = WaveServices.GetService<OnlineService>();
            internetChecker = WaveServices.GetService<InternetAccessChecker>();
        }

        /// <summary>
        /// The events are hooked only after onlinePanelEntity exists, because the room-update
        /// handler dereferences it.
        /// </summary>
        protected override void CreateScene()
        {
            base.CreateScene();

            // GUI
            InitScene();
            onlinePanelEntity = new OnlinePanelEntity();
            EntityManager.Add(onlinePanelEntity);

            onlineService.OnGameInitialization += OnlineService_OnGameInitialization;
            onlineService.OnRoomUpdate += OnlineService_OnRoomUpdate;
            onlineService.OnDisconnect += OnlineService_OnDisconnect;
        }

        private void OnlineService_OnDisconnect(object sender, EventArgs e)
        {
            // Disconnects reported while the service is still connecting are ignored. Otherwise
            // only the first one triggers IsConnected, whose return value is not used here.
            if (!showDisconnect && onlineService.ConnectionState != ConnectionStates.Connecting)
            {
                showDisconnect = true;
                internetChecker.IsConnected();
            }
        }

        /// <summary>
        /// Detaching the handlers stops the shared service from calling into this scene after it
        /// ends.
        /// </summary>
        protected override void End()
        {
            base.End();

            onlineService.OnGameInitialization -= OnlineService_OnGameInitialization;
            onlineService.OnDisconnect -= OnlineService_OnDisconnect;
            onlineService.OnRoomUpdate -= OnlineService_OnRoomUpdate;
        }

        /// <summary>
        /// Each resume removes the current logo and adds a freshly created one.
        /// </summary>
        public override void Resume()
        {
            base.Resume();
            EntityManager.Remove(smallLogo);
            smallLogo = ControlsFactory.CreateLogo(false);
            EntityManager.Add(smallLogo);
        }

        private void InitScene()
        {
            BackgroundColor = Color.Black;

            Entity bg = ControlsFactory.CreateBackground(Sprites.Common.multiplayer_bg);
            EntityManager.Add(bg);

            smallLogo = ControlsFactory.CreateLogo(false);
            EntityManager.Add(smallLogo);

            //Buttons
            var backButton = ControlsFactory.CreateEmptyBackButton(localDrawOrder: -0.1f);
            backButton.ButtonTap += (s, e) =>
            {
                NavigatedBack();
            };
            EntityManager.Add(backButton);
        }

        private void OnlineService_OnGameInitialization(object sender, GameInitializationModel gameInitialization)
        {
            GoToGamePlay(gameInitialization);
        }

        private void OnlineService_OnRoomUpdate(object sender, EventArgs e)
        {
            // This local list shadows the field name. The field is updated below from its count.
            var playersInRoom = this.onlineService.GetPlayersInRoom();
            int newPlayersInRoom = playersInRoom.Count;
            // For example, going from 1 to 2 players plays the sound. Going from 0 to 1, staying
            // at 2 or dropping does not.
            if (this.playersInRoom < newPlayersInRoom)
            {
                if (newPlayersInRoom > 1)
                {
                    audioService.Play(Sfx.sfx_multigameready, false);
                }
            }

            this.playersInRoom = newPlayersInRoom;
            this.onlinePanelEntity.UpdatePanel(playersInRoom);

            OnRoomUpdate();
        }

        protected abstract void OnRoomUpdate();

        protected void SendGameInitialization()
        {
            // Does nothing when offline or when there is no current room.
            if (onlineService.ConnectionState != ConnectionStates.Offline && onlineService.CurrentRoom != null)
            {
                onlineService.CloseRoom();

                // A forced seed makes the deal repeatable; otherwise a new seed is drawn. In both
                // cases the value read back from RandomProvider.Seed is stored in the model that
                // is sent.
                if (forcedRandomSeed.HasValue)
                {
                    RandomProvider.Seed = forcedRandomSeed.Value;
                }
                else
                {
                    RandomProvider.SetNewRandomSeed();
                }
                int randomSeed = RandomProvider.Seed;
                CardInfoService cardService = WaveServices.GetService<CardInfoService>();

                var gameInitialization = new GameInitializationModel();
                gameInitialization.SelectedPlayers = new Dictionary<string, string>();
                // The room's expansions are copied into a new list, and the base deck is always
                // added, so base bosses are always in the pool.
                gameInitialization.Expansions = onlineService.CurrentRoom.Expansions.ToList();
                gameInitialization.Expansions.Add(GameDecks.BaseDeck);

                List<BossInfo> bossInfoList = RandomProvider.Shuffle(cardService.GetCardInfoFromDeck<BossInfo>(gameInitialization.Expansions), true).ToList();
                // The forced boss is removed from the shuffled list by reference and reinserted at
                // index 0, so the first player gets it. It is inserted even if it was not in the
                // pool.
                if (forcedBoss != null)
                {
                    bossInfoList = bossInfoList.Where(boss => !ReferenceEquals(boss, forcedBoss)).ToList();
                    bossInfoList.Insert(0, forcedBoss);
                }

                // Each player takes the boss at the front, which is then removed, so no two
                // players share one. First() throws if there are fewer bosses than players, and a
                // repeated player Id makes Dictionary.Add throw.
                foreach (var playerInfo in onlineService.GetPlayersInRoom())
                {
                    var bossInfo = bossInfoList.First();
                    bossInfoList.Remove(bossInfo);
                    gameInitialization.SelectedPlayers.Add(playerInfo.Id, bossInfo.CardNumber);
                }
                gameInitialization.RandomSeed = randomSeed;
                onlineService.SendGameInitialization(gameInitialization);

                // After sending, this side moves to gameplay directly rather than through its own
                // OnGameInitialization handler.
                GoToGamePlay(gameInitialization);
            }
        }

        protected void GoToGamePlay(GameInitializationModel gameInitialization)
        {
            // Gameplay starts only with more than one selected player. With one or none the call
            // does nothing and the scene stays.
            if (gameInitialization.SelectedPlayers.Count > 1)
            {
                var screenContext = new ScreenContext("GamePlayScene", new GamePlayMOScene(gameInitialization));

                WaveServices.ScreenContextManager.To(screenContext, true);
            }
        }

        /// <summary>
        /// Leaves the online room before popping this screen.
        /// </summary>
        public override void NavigatedBack()
        {
            base.NavigatedBack();
            
            onlineService.LeaveRoom();
            WaveServices.ScreenContextManager.Pop(true);
        }
    }
}
