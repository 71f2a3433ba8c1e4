/*
 * Runs a card-picking session over the cards of CardManagerComponent. SetSelectionOptions arms the
 * session through a task; taps toggle a yellow glow on cards, and the continue button or the
 * shared stopwatch ends it. selectedCards keeps the order in which cards were picked, and when it
 * is full a new pick evicts the oldest one. The continue button is enabled whenever the session
 * can be cancelled, or once exactly the requested number of cards is picked. Finishing passes the
 * logic cards to the callback once, and then hides the message.
 */
using DBM.Common;
using DBM.Common.Components;
using DBM.Common.Entities;
using static DBM.Resources.Audio;
using DBM.Services;
using DBM.Services.StopWatchService;
using DBMGameModel.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Components.Gestures;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.GamePlay.Components
{
    public class CardSelectorComponent : Component, IDisposable
    {
        // members
        [RequiredComponent(false)] protected CardHoverBehavior cardHoverBehavior;
        [RequiredComponent] protected TouchGestures touchGestures;
        [RequiredComponent] protected TextAndBackgorundComponent selectorMessageComponent;
        [RequiredComponent(false)] protected CardManagerComponent cardManagerComponent;

        private ButtonBaseEntity buttonEntity;

        private bool inSelection;
        protected List<CardEntity> selectedCards;

        private int selectionAmmount;
        private AudioService audioService;
        private bool canBeCanceled;
        private Action<List<LogicCardBase>> callback;

        private CommonStopWatchService stopWatchService;

        public CardSelectorComponent(ButtonBaseEntity buttonEntity)
        {
            this.buttonEntity = buttonEntity;
            this.selectedCards = new List<CardEntity>();
        }

        protected override void Initialize()
        {
            base.Initialize();

            if (!this.isInitialized)
            {
                this.audioService = WaveServices.GetService<AudioService>();
                this.stopWatchService = WaveServices.GetService<CommonStopWatchService>();
                this.buttonEntity.ButtonTap += ButtonEntity_ButtonTap;
                this.touchGestures.TouchTap += TouchGestures_TouchTap;
            }
        }

        /// <summary>
        /// Detaches the button, tap and stopwatch handlers subscribed by Initialize and
        /// SetSelectionOptions.
        /// </summary>
        protected override void DeleteDependencies()
        {
            this.buttonEntity.ButtonTap -= this.ButtonEntity_ButtonTap;
            this.touchGestures.TouchTap -= this.TouchGestures_TouchTap;
            this.stopWatchService.Elapsed -= this.StopWatchService_Elapsed;
            base.DeleteDependencies();
        }

        public void Dispose()
        {
            this.stopWatchService.Elapsed -= this.StopWatchService_Elapsed;
        }

        /// <summary>
        /// The in-progress check happens when this is called, but the state is set only when the
        /// returned task runs. Two calls made before either task runs both pass the check.
        /// </summary>
        public virtual ITask SetSelectionOptions(int ammount, bool canBeCanceled, string text, Action<List<LogicCardBase>> callback)
        {
            if (this.inSelection)
            {
                throw new InvalidOperationException("A selection is in progress");
            }

            // We return a deferred task, because if we FadeOut inmediately the components
            // of this entity, we can loose the callback when deleting dependencies.
            return TaskFactory.CreateTask(this.Owner.Scene, () =>
            {
                this.inSelection = true;
                this.selectionAmmount = ammount;
                this.callback = callback;
                this.canBeCanceled = canBeCanceled;

                this.selectedCards.Clear();

                UpdateContinueButton();
                // Removing before adding keeps a single subscription when sessions are started
                // again.
                this.stopWatchService.Elapsed -= this.StopWatchService_Elapsed;
                this.stopWatchService.Elapsed += this.StopWatchService_Elapsed;
                return this.selectorMessageComponent.UpdateText(text);
            });
        }

        private void ButtonEntity_ButtonTap(object sender, EventArgs e)
        {
            // Finishes with whatever is selected, which can be fewer cards than requested when the
            // session can be cancelled.
            this.FinishSelection(this.GetSelectedCards());
        }

        protected virtual void TouchGestures_TouchTap(object sender, GestureEventArgs e)
        {
            // DrawOrder detection picks the topmost card under the tap point. A tap on empty space
            // changes nothing.
            var selectedCard = this.cardHoverBehavior.GetSelectedCard(e.GestureSample.Position, CollisionDetection.DrawOrder);
            if (selectedCard != null)
            {
                this.UpdateSelectedCards(selectedCard);
                UpdateContinueButton();
            }
        }

        private void StopWatchService_Elapsed(object sender, TimerId timerId)
        {
            if (this.inSelection && !this.Owner.IsDisposed)
            {
                List<LogicCardBase> selection = null;

                // On timeout a cancellable session ends with a null selection. A non-cancellable
                // one is first filled up with unselected cards.
                if (!this.canBeCanceled)
                {
                    this.SetDefaultSelection();
                    selection = this.GetSelectedCards();
                }

                this.FinishSelection(selection);
            }
        }

        private void SetDefaultSelection()
        {
            // Cards without a border are the unselected ones. With 3 requested and 1 picked,
            // Take(3 - 1) adds at most 2 more.
            var availableCards = this.cardManagerComponent.AllCards.Where(c => c.Attributes.BorderStyle == BorderStyles.None);
            if (availableCards.Any())
            {
                foreach (var item in availableCards.Take(this.selectionAmmount - this.selectedCards.Count))
                {
                    this.UpdateSelectedCards(item);
                }
            }
        }

        private void FinishSelection(List<LogicCardBase> selection)
        {
            // The session is closed before the callback runs, so the callback may start a new
            // session.
            this.inSelection = false;
            this.stopWatchService.Elapsed -= this.StopWatchService_Elapsed;

            if (this.callback != null)
            {
                this.callback(selection);
                // Cleared so a later finish, such as a button tap after a timeout, only hides the
                // message.
                this.callback = null;
            }

            this.selectorMessageComponent.Hide().Run();
        }

        private void UpdateContinueButton()
        {
            bool isVisible = this.IsContinueButtonVisible();
            this.buttonEntity.IsEnable = isVisible;

            if (isVisible)
            {
                this.buttonEntity.FadeBehavior.CreateFadeInTask().Run();
            }
            else
            {
                this.buttonEntity.FadeBehavior.CreateFadeOutTask().Run();
            }
        }

        /// <summary>
        /// A card that already has a border is deselected. Otherwise, when the list already holds
        /// the requested amount, the oldest card is evicted first: with 2 requested and [A, B]
        /// picked, tapping C gives [B, C]. With an amount of 0 and nothing picked, no eviction
        /// happens and the card is simply added.
        /// </summary>
        protected virtual void UpdateSelectedCards(CardEntity newSelectedCard)
        {
            if (newSelectedCard.Attributes.BorderStyle != BorderStyles.None)
            {
                this.selectedCards.Remove(newSelectedCard);

                newSelectedCard.Attributes.BorderStyle = BorderStyles.None;
                this.audioService.Play(Sfx.ui_button_subselect);
            }
            else
            {
                var selectedItems = this.selectedCards.Count;
                if (selectedItems > 0 && selectedItems >= this.selectionAmmount)
                {
                    this.selectedCards.First().Attributes.BorderStyle = BorderStyles.None;
                    this.selectedCards.RemoveAt(0);
                    this.audioService.Play(Sfx.ui_button_subselect);
                }

                this.audioService.Play(Sfx.ui_button_select);

                this.selectedCards.Add(newSelectedCard);
                newSelectedCard.Attributes.BorderStyle = BorderStyles.YellowGlow;
            }
        }

        protected virtual List<LogicCardBase> GetSelectedCards()
        {
            // Returns the logic cards in the order they were picked.
            return this.selectedCards.Select(i => i.Attributes.LogicCard).Cast<LogicCardBase>().ToList();
        }

        protected virtual bool IsContinueButtonVisible()
        {
            return this.canBeCanceled || this.selectedCards.Count == this.selectionAmmount;
        }
    }
}
