/*
 * Keeps a card entity for a hero's active item as a child of the hero card, placed at
 * ATTACHED_OFFSET (0, 125) from it. RefreshTask reads the hero's logic state and animates a newly
 * created item card through Refresh(CardEntity, true). Refresh() creates the item card and places
 * it at once. Both remove the child when the hero no longer has an item. New item cards take their
 * layer from the hero card's material, read in ResolveDependencies, so both refresh paths rely on
 * dependencies being resolved first.
 */
using System;
using DBM.Common;
using DBM.Common.Components;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Extensions;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.UI;
using System.Threading.Tasks;
using WaveEngine.Extensions.ITasks;

namespace DBM.Scenes.GamePlay.Components
{
    public class AttachItemToCardBehavior: Component
    {
        //Attached to Hero card
        public static Vector2 ATTACHED_OFFSET = new Vector2(0,125);

        /// <summary>
        /// Item card currently parented to the hero, or null; HasITem reports exactly this.
        /// </summary>
        CardEntity attachedCard;        

        [RequiredComponent]
        protected CardAttributesComponent attibutes;

        [RequiredComponent]
        protected Material2D cardMaterial;

        private Type layerType;

        public bool HasITem
        {
            get
            {
                return  attachedCard != null;
            }
        }

        /// <summary>
        /// Local draw order applied to each item card, both at creation and again after
        /// reparenting.
        /// </summary>
        float localDrawOrder = 0.001f;

        public TimeSpan Duration;
        public TimeSpan currentTime;

        CubicEase ease;

        Transform2D attachedCardTransform;

        public AttachItemToCardBehavior()
        {
            this.Duration = TimeSpan.FromSeconds(0.5f);
            this.currentTime = TimeSpan.Zero;
            this.ease = new CubicEase() { EasingMode = EasingMode.EaseIn};
        }

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();
            // Copies the hero material's layer type so that item cards are created on the same
            // layer.
            this.layerType =cardMaterial.Material.LayerType;
        }

        /// <summary>
        /// Replaces any attached card with cardToAttach, which is detached from its current parent
        /// and made a child of the hero.
        /// </summary>
        public ITask Refresh(CardEntity cardToAttach, bool fromBehind = false)
        {
            if (this.attachedCard != null)
            {
                this.attachedCard.DetachFromOwner();
            }
            this.attachedCard = cardToAttach;

            this.attachedCardTransform = this.attachedCard.Transform2D;
            this.attachedCardTransform.LocalDrawOrder = localDrawOrder;

            // World position and scale are captured before reparenting, so the path that is not
            // fromBehind can restore them and the card starts its animation where it already was
            // on screen.
            var originalPosition = this.attachedCardTransform.Position;
            var originalScale = this.attachedCardTransform.Scale;

            var parentPosition = this.Owner.FindComponent<Transform2D>().Position;
            var parentScale = this.Owner.FindComponent<Transform2D>().Scale;

            this.attachedCard.DetachFromOwner();
            this.Owner.AddChild(cardToAttach.Entity);

            if (fromBehind)
            {
                // The fromBehind path starts the card at the hero's origin instead.
                attachedCardTransform.LocalPosition = Vector2.Zero;
            }
            else
            {
                attachedCardTransform.Position = originalPosition;
                attachedCardTransform.Scale = originalScale;
            }
            
            // Draw order is applied again now that the card sits under the hero.
            this.attachedCardTransform.LocalDrawOrder = localDrawOrder;

            var emptyTask = WaveEngine.Extensions.ITasks.TaskFactory.CreateEmptyTask(Owner.Scene);
            // The returned task moves the card to ATTACHED_OFFSET over 0.5 s and scales it to the
            // hero's X scale over 0.3 s, both with cubic ease-in, and the two are combined with
            // WaitAny.
            return emptyTask.ContinueWith(
                this.attachedCard.MovementBehavior.CreateMovementTask(ATTACHED_OFFSET,
                     TimeSpan.FromSeconds(0.5f), true,
                                                      new CubicEase() { EasingMode = EasingMode.EaseIn }),

                this.attachedCard.MovementBehavior.CreateScaleMovementTask(parentScale.X, TimeSpan.FromSeconds(0.3f), false,
                                                      new CubicEase() { EasingMode = EasingMode.EaseIn})).WaitAny();
        }

        public ITask RefreshTask()
        {
            var task = WaveEngine.Extensions.ITasks.TaskFactory.CreateEmptyTask(Owner.Scene);

            var hero = attibutes.LogicCard as DBMGameModel.Logic.Hero;

            if (hero != null)
            {
                // An item card is created only when the hero has an item and none is shown; a card
                // already shown is kept as is, even if the hero's item is now a different one.
                if (hero.HasItem && this.attachedCard == null)
                {
                    CardEntity newCard = Factories.CardsFactory.CreateInGameCard(hero.ActiveItem,
                                                      Vector2.Zero,
                                                          this.layerType, localDrawOrder);                   
                    task = task.ContinueWith(this.Refresh(newCard, true));
                }
                else if (hero.HasItem == false && this.attachedCard != null)
                {
                    // Removal goes by entity name and happens immediately, so the returned task
                    // stays empty in this case.
                    this.Owner.RemoveChild(this.attachedCard.Name);
                    this.attachedCard = null;
                }
            }
            return task;
        }

        public void Refresh()
        {
            var hero = attibutes.LogicCard as DBMGameModel.Logic.Hero;

            if (hero != null)
            {
                if (hero.HasItem && this.attachedCard == null)
                {
                    this.attachedCard = Factories.CardsFactory.CreateInGameCard(hero.ActiveItem,
                                                      Vector2.Zero,
                                                      this.layerType, localDrawOrder);
                    this.attachedCardTransform = this.attachedCard.Transform2D;
                    this.attachedCardTransform.LocalDrawOrder = localDrawOrder;

                    var originalPosition = this.attachedCardTransform.Position;
                    var originalScale = this.attachedCardTransform.Scale;

                    var parentPosition = this.Owner.FindComponent<Transform2D>().Position;
                    var parentScale = this.Owner.FindComponent<Transform2D>().Scale;

                    this.attachedCard.DetachFromOwner();
                    this.Owner.AddChild(attachedCard.Entity);


                    // Unlike RefreshTask, this places the card straight at the offset with no
                    // animation.
                    attachedCardTransform.LocalPosition = ATTACHED_OFFSET;
                }
                else if (hero.HasItem == false && this.attachedCard != null)
                {
                    this.Owner.RemoveChild(this.attachedCard.Name);
                    this.attachedCard = null;
                }
            }
        }
    }
}
