/*
 * Builds a main-menu entry for one player count: a boss-card deck with a centred number label
 * above it, and animates the entry between selected and unselected. Select chains three tasks:
 * fade out the number, scale the deck in, then expand the opponents. UnSelect chains the reverse:
 * fade the number in, scale out, then collapse. Each method only acts when IsSelected differs from
 * its target, first cancelling a still-running earlier chain, and neither runs the task it
 * returns. IsCardsActive pushes its value to every card under the deck.
 */
using DBM.Common.Components;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Scenes.MainMenu.Components;
using System;
using System.Linq;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Extensions;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Drawables;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace DBM.Scenes.MainMenu.Entities
{
    public class PlayerNumberDeckEntity : BaseDecorator
    {
        /// <summary>
        /// Built by ControlsFactory.BossCardsDeck. Select and UnSelect look up ScaleEffectBehavior
        /// and OpponentsExpandBehavior on it, so they expect it to carry both.
        /// </summary>
        private Entity deck;
        private WaveEngine.Components.UI.TextDrawableBlock numberTB;
        /// <summary>
        /// The constructor sets this to true, so setting IsCardsActive to true before any false
        /// does not touch the cards.
        /// </summary>
        private bool isCardsActive;
        /// <summary>
        /// The chain most recently started by Select or UnSelect. It is kept so that the next state
        /// change can cancel it while it is still running.
        /// </summary>
        private ITask lastSelectionTask;

        public int NumberOfPlayers { get; private set; }
        public bool IsSelected { get; private set; }

        public bool IsCardsActive 
        {
            get { return this.isCardsActive; }
            set 
            {
                if (this.isCardsActive != value)
                {
                    this.isCardsActive = value;

                    // The query is deferred and runs once inside the foreach. It yields the
                    // CardAttributesComponent of each direct child of the deck.
                    var cards = this.deck.ChildEntities.Select((c) => { return c.FindComponent<CardAttributesComponent>(); });

                    foreach (var card in cards)
                    {
                        card.IsCardEnabled = value;
                    }
                }
            }
        }

        public PlayerNumberDeckEntity(int numberOfPlayers)
        {
            // Set through the field rather than the property, so construction does not walk the
            // deck's cards.
            this.isCardsActive = true;
            this.IsSelected = false;
            this.NumberOfPlayers = numberOfPlayers;
            this.entity = new Entity()
                .AddComponent(new Transform2D
                {
                    Origin = Vector2.Center,
                });
            
            this.deck = ControlsFactory.BossCardsDeck(numberOfPlayers);
            this.Entity.AddChild(this.deck);

            // heigthUnselected is declared below, but field initializers run before the
            // constructor body, so the label is placed at y = -250 here.
            this.numberTB = ControlsFactory.CreateArcadepixTB(-10, heigthUnselected, CustomLayers.BackAlphaLayer, 2, -0.01f, false);
            this.numberTB.Text = numberOfPlayers.ToString();
            // This 0.1 s FadeBehavior is the one ShowNumber and HideNumber find on the label
            // entity.
            this.numberTB.Entity.AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.1)));
            this.numberTB.TextAlignment = WaveEngine.Components.UI.TextAlignment.Center;
            this.Entity.AddChild(this.numberTB.Entity);
        }

        private float heigthUnselected = -250;

        public ITask Select()
        {
            var task = TaskFactory.CreateEmptyTask(this.Entity.Scene);
            if (!this.IsSelected)
            {
                // Cancelling only a running chain lets a quick Select after UnSelect interrupt the
                // collapse that is still playing. A finished chain is left alone.
                if (this.lastSelectionTask != null && this.lastSelectionTask.TaskState == WaveEngine.Framework.Services.TaskState.Running)
                {
                    this.lastSelectionTask.Cancel();
                }

                // The inner ContinueWith runs hide-number then scale-in, and the outer one appends
                // expand. The three steps therefore play strictly one after another.
                task = TaskFactory.ContinueWith(TaskFactory.ContinueWith(this.HideNumber(), this.deck.FindComponent<ScaleEffectBehavior>().CreateScaleInTask()), this.deck.FindComponent<OpponentsExpandBehavior>().ExpandTask());
                // The flag flips as soon as the chain is built, not when it finishes. A second
                // Select during the animation therefore returns an empty task.
                this.IsSelected = true;
                this.lastSelectionTask = task;
            }
            return task;
        }

        public ITask UnSelect()
        {
            var task = TaskFactory.CreateEmptyTask(this.Entity.Scene);
            if (this.IsSelected)
            {
                if (this.lastSelectionTask != null && this.lastSelectionTask.TaskState == WaveEngine.Framework.Services.TaskState.Running)
                {
                    this.lastSelectionTask.Cancel();
                }

                // Mirror of Select: show the number, scale the deck out, then collapse the
                // opponents.
                task = TaskFactory.ContinueWith(TaskFactory.ContinueWith(this.ShowNumber(), this.deck.FindComponent<ScaleEffectBehavior>().CreateScaleOutTask()), this.deck.FindComponent<OpponentsExpandBehavior>().CollapseTask());
                this.IsSelected = false;
                this.lastSelectionTask = task;
            }
            return task;
        }

        public ITask ShowNumber()
        {
            return this.numberTB.Entity.FindComponent<FadeBehavior>().CreateFadeInTask();
        }

        public ITask HideNumber()
        {
            return this.numberTB.Entity.FindComponent<FadeBehavior>().CreateFadeOutTask();
        }
    }
}
