/*
 * Reacts to each card added to the card manager by attaching the progress bar to that card and
 * starting a timer. The timer id depends on whether timeouts were requested at construction.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using DBM.Common.Entities;
    using DBM.Scenes.GamePlay.Entities;
    using DBM.Services.StopWatchService;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Services;

    public class SpellBattleComponent : Component
    {
        [RequiredComponent]
        private CardManagerComponent cardManagerComponent;
        private ProgressBarEntity progressBar;
        private CommonStopWatchService stopWatchService;
        private bool activateTimeOuts;

        public SpellBattleComponent(ProgressBarEntity progressBar, bool activateTimeOuts)
        {
            this.progressBar = progressBar;
            this.activateTimeOuts = activateTimeOuts;
        }

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();

            this.stopWatchService = WaveServices.GetService<CommonStopWatchService>();

            // Removing the handler before adding it keeps a single subscription if dependencies
            // are resolved more than once.
            this.cardManagerComponent.CardAdded -= this.CardManagerComponent_CardAdded;
            this.cardManagerComponent.CardAdded += this.CardManagerComponent_CardAdded;
        }

        protected override void DeleteDependencies()
        {
            base.DeleteDependencies();

            // Unsubscribes, so a detached component no longer reacts to new cards.
            this.cardManagerComponent.CardAdded -= this.CardManagerComponent_CardAdded;
        }

        private void CardManagerComponent_CardAdded(object sender, CardEntity card)
        {
            this.progressBar.Entity.FindComponent<Common.Components.FollowBehavior>().EntityToFollow = card.Entity;

            // SpellBattleTimerSP is pushed when timeouts are off, and SpellBattleTimerMO when they
            // are on.
            if (!activateTimeOuts)
            {
                this.stopWatchService.PushTimer(TimerId.SpellBattleTimerSP);
            }
            else
            {
                this.stopWatchService.PushTimer(TimerId.SpellBattleTimerMO);
            }
        }
    }
}
