/*
 * Shows or clears an "is playing" notification for each remote player by polling their IsPlaying
 * flag every 0.1 seconds. It stays inactive until BindGameboard supplies the remote player
 * interactions and switches it on.
 */
using DBM.Services.PlayerInteraction;
using DBMGameModel.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Framework;

namespace DBM.Scenes.GamePlay.SceneBehaviors
{
    public class IsPlayingOnlineBubbleSceneBehavior : SceneBehavior
    {
        private GamePlayMOScene gamePlayMOScene;

        private List<RemotePlayerInteraction> remotePlayerInteractions;

        private TimeSpan updateRateCounter;

        public IsPlayingOnlineBubbleSceneBehavior()
        {
            // Inactive from construction, so Update cannot run before remotePlayerInteractions is
            // set.
            base.IsActive = false;
            this.updateRateCounter = TimeSpan.Zero;
        }

        protected override void ResolveDependencies()
        {
            this.gamePlayMOScene = base.Scene as GamePlayMOScene;
        }

        protected override void Update(TimeSpan gameTime)
        {
            // The counter starts at zero, so the first active Update refreshes at once; after that
            // it runs once per 0.1 seconds of game time.
            this.updateRateCounter -= gameTime;
            if (this.updateRateCounter.TotalSeconds <= 0)
            {
                this.updateRateCounter = TimeSpan.FromSeconds(0.1);
                foreach (RemotePlayerInteraction remotePlayerInteraction in this.remotePlayerInteractions)
                {
                    if (remotePlayerInteraction.IsPlaying)
                    {
                        this.gamePlayMOScene.ShowIsPlayingNotification(remotePlayerInteraction.PlayerOwner);
                    }
                    else
                    {
                        this.gamePlayMOScene.ClearIsPlayingNotification(remotePlayerInteraction.PlayerOwner);
                    }
                }
            }
        }

        public void BindGameboard(GameBoard gameboard)
        {
            this.remotePlayerInteractions = gameboard.GetPlayerInteractions<RemotePlayerInteraction>().ToList();
            base.IsActive = true;
        }
    }
}
