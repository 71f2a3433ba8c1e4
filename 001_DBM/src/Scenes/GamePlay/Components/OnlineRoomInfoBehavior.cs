/*
 * Asks the online service, on a timer, how many rooms exist and how many use the expansions
 * selected in the expansion list, and shows both counts in a label. When the service returns
 * nothing, the label is hidden instead.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using DBM.Common.Entities;
    using DBM.Services.Online;
    using DBMGameModel.Info;
    using ExitGames.Client.Photon.LoadBalancing;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Services;
    using DBM.Common.Components;

    public class OnlineRoomInfoBehavior : Behavior
    {
        private TimeSpan currentTime;
        private TimeSpan duration;
        private LabelAndBackground labelAndBackground;
        private OnlineService onlineService;
        private ExpansionItemsBehavior expansionScrollComponent;

        public OnlineRoomInfoBehavior(LabelAndBackground labelAndBackground, ExpansionItemsBehavior expansionScrollComponent)
        {
            this.duration = TimeSpan.FromSeconds(3);
            this.duration = TimeSpan.Zero;
            this.onlineService = WaveServices.GetService<OnlineService>();
            this.expansionScrollComponent = expansionScrollComponent;
            this.labelAndBackground = labelAndBackground;
        }

        protected override void Update(TimeSpan gameTime)
        {
            this.currentTime += gameTime;
            // Elapsed time adds up until it passes duration; then it resets to zero and the query
            // runs again.
            if (this.currentTime > this.duration)
            {
                this.currentTime = TimeSpan.Zero;
                
                // Only expansion items marked as selected add their deck to the query.
                IEnumerable<GameDecks> decks = this.expansionScrollComponent.ExpansionList.Where(i => i.IsSelected == true).Select(i => i.ItemInfo.Deck);
                var info = this.onlineService.CurrentOnlineRooms(decks);
                if (info != null)
                {
                    this.labelAndBackground.Entity.IsVisible = true;
                    // Item1 is shown as it is and Item2 is counted. For example, 12 rooms with 3
                    // matching gives "ROOMS ONLINE: 12,  USING SAME EXPANSIONS: 3.".
                    this.labelAndBackground.Label = string.Format("ROOMS ONLINE: {0},  USING SAME EXPANSIONS: {1}.", info.Item1.ToString(), info.Item2.Count().ToString());
                }
                else
                {
                    this.labelAndBackground.Entity.IsVisible = false;
                }
            }
        }

        public void ForzeUpdate()
        {
            // Restarts the elapsed time from zero.
            this.currentTime = TimeSpan.Zero;
        }
    }
}
