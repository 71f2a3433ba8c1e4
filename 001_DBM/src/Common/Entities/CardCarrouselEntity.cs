/*
 * Wraps a horizontal carousel of card entities in one touchable 1024x600 entity. Index tracking
 * goes to CarrouselHorizontalComponent, and dragging goes to CarrouselDragBehavior. A short tap
 * hit-tests the cards under the touch point and raises CardTap with the frontmost one. A
 * one-second long press instead opens a CardDetailEntity for that card, and the tap handler skips
 * CardTap once the long press has launched. HideTask and ShowTask switch input off before fading
 * out and back on only after fading in. FlipAllCards turns every card at once.
 */
using System;
using System.Collections.Generic;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Resources;
using WaveEngine.Common.Math;
using System.Linq;
using DBM.Common.Components;
using WaveEngine.Components.Gestures;

namespace DBM.Common.Entities
{
    public class CardCarrouselEntity : BaseDecorator
    {
        #region Fields
        /// <summary>
        /// The touch rectangle starts at minus half its size, so it is centred on the entity's
        /// position.
        /// </summary>
        private const int WIDTH = 1024;
        private const int HEIGHT = 600;

        private Vector2 position;

        /// <summary>
        /// Cached in the constructor once the component exists. EnableDrag reads and writes it, so
        /// EnableDrag cannot be used before that assignment.
        /// </summary>
        private CarrouselDragBehavior carrouselDragBehavior;
        private FadeBehavior fadeBehavior;

        /// <summary>
        /// Raised with the tapped CardEntity as sender and EventArgs.Empty.
        /// </summary>
        public EventHandler CardTap;
        public TouchGestures CarruselTouch;
        #endregion

        public List<CardEntity> CardList { get; private set; }

        /// <summary>
        /// Gates both the tap event and the long-press detail view.
        /// </summary>
        public bool EnableSelect { get; set; }

        public bool EnableDrag
        {
            get
            {
                return carrouselDragBehavior.IsActive;
            }
            set
            {
                carrouselDragBehavior.IsActive = value;
            }
        }       

        /// <summary>
        /// Fractional while dragging. The value lives in CarrouselHorizontalComponent and is looked
        /// up on every access.
        /// </summary>
        public float SelectedIndex
        {
            get
            {
                return this.entity.FindComponent<CarrouselHorizontalComponent>().Index;
            }
            set
            {
                this.entity.FindComponent<CarrouselHorizontalComponent>().Index = value;
            }
        }

        public CardEntity SelectedCard
        {
            get
            {
                // Convert.ToInt32 rounds to the nearest integer, ties to even, and the modulo
                // wraps circular indices. For example, 7.4 with 5 cards gives 7, then 2. An empty
                // CardList throws DivideByZeroException here.
                int cardIndex = Convert.ToInt32(this.SelectedIndex) % CardList.Count;
                return CardList.ElementAt(cardIndex);
            }
        }

        /// <summary>
        /// Subscriptions go straight to the carousel component's own event, so this class never
        /// raises it.
        /// </summary>
        public event EventHandler IndexChanged
        {
            add
            {
                this.entity.FindComponent<CarrouselHorizontalComponent>().IndexChanged += value;
            }
            remove
            {
                this.entity.FindComponent<CarrouselHorizontalComponent>().IndexChanged -= value;
            }
        }

        
        public int ItemCount
        {
            get
            {
                return this.CardList.Count;
            }
        }

        /// <summary>
        /// True when the selected card's logic card is a Spell.
        /// </summary>
        public bool ContainsSpell
        {
            get
            {
                return (this.SelectedCard != null 
                        && this.SelectedCard.Attributes.LogicCard is DBMGameModel.Logic.Spell);
            }
        }

        public Transform2D Transform2D
        {
            get
            {
                return entity.FindComponent<Transform2D>();
            }
        }

        public CardCarrouselEntity(List<CardEntity> items, DBMGameModel.Logic.ILogicCard initialCard, 
            bool isCircular = false, bool isDragEnable = true, bool hideAtStartaup = false)
        {
            // A hidden carousel starts with selection off; ShowTask is what turns it on.
            this.EnableSelect = !hideAtStartaup;

            // The resting position, just left of and below the viewport centre. HideTask moves
            // away from it and ShowTask restores it.
            this.position = new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.49f,
                               WaveServices.ViewportManager.VirtualHeight * 0.52f);
            this.CardList = items;
            this.fadeBehavior = new FadeBehavior(TimeSpan.FromSeconds(0.5));

            // Falls back to index 0 when initialCard is not in the list.
            int index = this.GetIndexOfCard(initialCard);

            this.entity = new Entity() 
                .AddComponent(new Transform2D
                {
                    Position = this.position ,
                    Rectangle = new RectangleF(-(WIDTH / 2), -(HEIGHT / 2), WIDTH, HEIGHT),
                    Opacity = hideAtStartaup ? 0.0f : 1.0f,
                })
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchGestures())
                .AddComponent(new DummyRenderer2D())
                .AddComponent(fadeBehavior)
                .AddComponent(new CarrouselHorizontalComponent(this.CardList, index) 
                    { 
                        IsCircular = isCircular 
                    })
                .AddComponent(new CarrouselDragBehavior() 
                    { 
                        IsActive = isDragEnable 
                    });

            // IsActive is set twice: first from isDragEnable alone, then also off when the
            // carousel starts hidden.
            carrouselDragBehavior = this.entity.FindComponent<CarrouselDragBehavior>();
            this.EnableDrag = isDragEnable && !hideAtStartaup;

            //Long Tap Behavior
            LongTouchBehavior longTouch = new LongTouchBehavior(this, TimeSpan.FromSeconds(1));
            // A press held for one second raises TimeIsUp, handled by longTouch_TimeIsUp.
            entity.AddComponent(longTouch);
            longTouch.TimeIsUp += longTouch_TimeIsUp;

            this.CarruselTouch = entity.FindComponent<TouchGestures>();
            // The closure keeps longTouch so a tap ending a long press does not also raise
            // CardTap.
            this.CarruselTouch.TouchTap += (o, e) =>
                {
                    var card = GetSelectedCard(e);

                    if (EnableSelect
                        && card != null
                        && CardTap != null
                        && !longTouch.HasLaunch)
                    {
                        CardTap(card, EventArgs.Empty);
                    }

                };
        }

        /// <summary>
        /// Compares logic cards by reference, since == on an interface type is reference equality.
        /// Returns the first match, or 0 when none matches.
        /// </summary>
        public int GetIndexOfCard(DBMGameModel.Logic.ILogicCard initialCard)
        {
            int index = 0;

            var card = CardList.FirstOrDefault(c => c.Attributes.LogicCard == initialCard);

            if (card != null)
            {
                index = CardList.IndexOf(card);
            }                       

            return index;
        }

        #region Animations

        /// <summary>
        /// Input is disabled first so nothing can be dragged or tapped mid-fade. Afterwards each
        /// position coordinate is multiplied by -500, moving the entity far off screen. The chained
        /// task is returned without being run.
        /// </summary>
        public ITask HideTask()
        {
            return TaskFactory.CreateActionTask(this.entity.Scene, () =>
            {
                this.EnableDrag = false;
                this.EnableSelect = false;
            })
            .ContinueWith(this.fadeBehavior.CreateFadeOutTask())
            .ContinueWith(() =>
            {
                this.Transform2D.Position = position * -500;
            });
        }

        /// <summary>
        /// Moves back before fading in so the fade is visible, and re-enables input only when fully
        /// shown. Drag is enabled even if the constructor had disabled it.
        /// </summary>
        public ITask ShowTask()
        {
            return TaskFactory.CreateActionTask(this.entity.Scene, () =>
            {
                this.Transform2D.Position = position;
            })
            .ContinueWith(this.fadeBehavior.CreateFadeInTask())
            .ContinueWith(() =>
            {
                this.EnableDrag = true;
                this.EnableSelect = true;
            });
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns null for a null gesture or when no card collider contains the touch point.
        /// </summary>
        private CardEntity GetSelectedCard(GestureEventArgs gesture)
        {
            CardEntity target = null;

            if (gesture != null)
            {
                foreach (CardEntity card in this.CardList) 
                {
                    var collider = card.Entity.FindComponent<RectangleCollider2D>();
                    if (collider != null && collider.Contain(gesture.GestureSample.Position))
                    {
                        if (target != null)
                        {
                            // Among overlapping hits, the smaller LocalDrawOrder wins. The strict
                            // comparison keeps the earlier card on ties.
                            if (target.Transform2D.LocalDrawOrder > card.Transform2D.LocalDrawOrder)
                            {
                                target = card;
                            }
                        }
                        else
                        {
                            target = card;
                        }
                    }
                }
            }

            return target;
        }

        private void longTouch_TimeIsUp(object sender, EventArgs e)
        {
            // If the event args are not GestureEventArgs, this becomes null and GetSelectedCard
            // returns null, so no detail view opens.
            var arguments = e as GestureEventArgs;
            var selected = GetSelectedCard(arguments);

            if (selected != null 
                && this.EnableSelect)
            {
                this.ShowModalScene(selected);
            }
        }

        /// <summary>
        /// Adds the detail view to the carousel's own scene. The detail entity removes itself when
        /// its closing animation finishes.
        /// </summary>
        private void ShowModalScene(CardEntity selected)
        {
            var manager = this.entity.Scene.EntityManager;
            var detail = new CardDetailEntity(selected);

            manager.Add(detail);
        }

        #endregion

        /// <summary>
        /// Builds one face-up or face-down task per card, runs them in parallel, and completes when
        /// all have finished. The returned task is not started here.
        /// </summary>
        public ITask FlipAllCards(Boolean faceUp)
        {
            var tasks = new List<ITask>();

            foreach (var item in this.CardList)
            {
                if (faceUp)
                {
                    tasks.Add(item.FlipBehavior.CreateFaceUpTask());
                }
                else
                {
                    tasks.Add(item.FlipBehavior.CreateFaceDownTask());
                }
            }

            return TaskFactory.CreateParallelTasks(this.entity.Scene, tasks).WaitAll();
        }
    }
}
