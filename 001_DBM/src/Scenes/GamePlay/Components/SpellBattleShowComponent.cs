/*
 * Shows and hides the spell battle carousel by fading its owner, using the queued transitions of
 * ShowHideTaskComponent. Visibility is read from the fade state. Each call first raises
 * OnCarouselShowVisibilityChanged with the requested visibility, even when the transition is then
 * queued or not started.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using System;

    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework;

    public class SpellBattleShowComponent : ShowHideTaskComponent
    {
        [RequiredComponent]
        protected CardManagerComponent cardManagerComponent;

        [RequiredComponent]
        protected FadeBehavior fadeBehavior;

        public event EventHandler<bool> OnCarouselShowVisibilityChanged;

        public void ShowSpellBattle()
        {
            if (this.OnCarouselShowVisibilityChanged != null)
            {
                this.OnCarouselShowVisibilityChanged(this, true);
            }

            this.Show(this.fadeBehavior.CreateFadeInTask());
        }

        public void HideSpellBattle(bool removeCurrentCards)
        {
            if (this.OnCarouselShowVisibilityChanged != null)
            {
                this.OnCarouselShowVisibilityChanged(this, false);
            }

           this.Hide();

           // The cards are removed right after the fade-out is started or queued, not after it
           // finishes.
           if (removeCurrentCards)
           {
               this.cardManagerComponent.RemoveAllCards();
           }
        }

        protected override ITask CreateDisappearAnimationTask()
        {
            return this.fadeBehavior.CreateFadeOutTask();
        }

        protected override bool IsVisiblePredicate()
        {
            return this.fadeBehavior.IsFadeIn;
        }
    }
}
