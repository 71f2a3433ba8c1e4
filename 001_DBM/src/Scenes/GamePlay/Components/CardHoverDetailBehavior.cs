/*
 * Shows an enlarged detail card while the pointer hovers over a card in a
 * VerticalScrollQueueComponent list. Each frame Update tests the pointer against the area collider
 * and then each card's collider, and swaps the detail child when the hovered card changes. It
 * passes two flags to UpdateTransformValues, which tweens the child up while hovering and back
 * down before removing it. timerAccum drives the tween and is reset whenever a new detail card is
 * created or the hover ends.
 */
using System;

using DBM.Common;
using DBM.Common.Entities;
using DBM.Factories;
using DBM.Scenes.GamePlay.Components;

using DBMGameModel.Logic;

using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.GamePlay.Components
{
    public class CardHoverDetailBehavior : Behavior
    {
        private RectangleCollider2D rectangleCollider;

        private float opacityTo = 1;

        private float opacityFrom = 0.8f;

        private Vector2 scaleTo = new Vector2(1f);

        private Vector2 scaleFrom = new Vector2(0.8f);

        private ILogicCard logicCard;

        private CardEntity detailCardEntity;

        private TimeSpan timerAccum;

        private readonly TimeSpan timer = TimeSpan.FromSeconds(0.2d);

        private VerticalScrollQueueComponent verticalScrollQueueComponent;

        public CardHoverDetailBehavior(VerticalScrollQueueComponent verticalScrollQueueComponent, RectangleCollider2D rectangleCollider)
        {
            this.verticalScrollQueueComponent = verticalScrollQueueComponent;
            this.rectangleCollider = rectangleCollider;
        }

        protected override void Update(TimeSpan gameTime)
        {
            bool increment = false;
            bool removeWhenFinish = true;

            var currentScene = this.Owner.Scene;
            // Time accumulates only while the scene is a DBMBaseScene with input enabled, so the
            // tween holds still otherwise.
            if (currentScene is DBMBaseScene dbmScene && dbmScene.InputEnable())
            {
                var position = dbmScene.GetPosition();
                this.timerAccum += gameTime;

                if (this.rectangleCollider.Contain(position))
                {
                    var logicCard = GetLogicCard(position);
                    // Over the area but not over a card, the flags keep their fade-out-and-remove
                    // defaults and RemoveCard is not called, so the timer is not reset.
                    if (logicCard != null)
                    {
                        increment = true;
                        removeWhenFinish = false;
                        this.UpdateCardDetail(logicCard);
                    }
                }
                else
                {
                    this.RemoveCard();
                }
            }
            else
            {
                RemoveCard();
            }

            this.UpdateTransformValues(increment, removeWhenFinish);
        }

        private ILogicCard GetLogicCard(Vector2 position)
        {
            ILogicCard logicCard = null;
            // Returns the first card in list order whose collider contains the point, or null when
            // none does.
            foreach (CardEntity cardEntity in this.verticalScrollQueueComponent.CardEntitiesList)
            {
                var cardCollider = cardEntity.Entity.FindComponent<RectangleCollider2D>();
                if (cardCollider.Contain(position))
                {
                    logicCard = cardEntity.Attributes.LogicCard;
                    break;
                }
            }

            return logicCard;
        }

        private void UpdateCardDetail(ILogicCard logicCard)
        {
            // Cards are compared by reference; a different card discards the current detail entity
            // so a new one is built below.
            if (this.logicCard != logicCard)
            {
                this.logicCard = logicCard;
                if (this.detailCardEntity != null)
                {
                    this.Owner.RemoveChild(this.detailCardEntity.Name);
                    this.detailCardEntity = null;
                }
            }

            if (this.detailCardEntity == null && logicCard != null)
            {
                this.detailCardEntity = CardsFactory.CreateDetailCard(logicCard);
                this.Owner.AddChild(this.detailCardEntity.Entity);
                // Resetting the timer starts the fade-in of the new detail card from 0.8 opacity
                // and scale.
                this.timerAccum = TimeSpan.Zero;
            }
        }

        private void UpdateTransformValues(bool increment, bool removeWhenFinish)
        {
            if (this.detailCardEntity != null)
            {
                if (this.timerAccum < this.timer)
                {
                    var progress = (float)(this.timerAccum.TotalMilliseconds / this.timer.TotalMilliseconds);

                    // Fading out runs the same interpolation backwards: 50 ms after RemoveCard
                    // reset the timer, progress 0.25 becomes 0.75, giving opacity and scale 0.95.
                    if (!increment)
                    {
                        progress = 1f - progress;
                    }

                    float tweenedOpacity = MathHelper.Lerp(this.opacityFrom, this.opacityTo, progress);
                    detailCardEntity.Transform2D.Opacity = MathHelper.Clamp(tweenedOpacity, 0, 1);

                    Vector2 tweenedScale = Vector2.Lerp(this.scaleFrom, this.scaleTo, progress);
                    this.detailCardEntity.Transform2D.Scale = tweenedScale;
                }
                else
                {
                    // Once 0.2 s has passed the child is removed if the hover ended, or pinned at
                    // full opacity and scale if it continues.
                    if (removeWhenFinish)
                    {
                        this.Owner.RemoveChild(this.detailCardEntity.Name);
                        this.detailCardEntity = null;
                    }
                    else
                    {
                        this.detailCardEntity.Transform2D.Opacity = this.opacityTo;
                        this.detailCardEntity.Transform2D.Scale = this.scaleTo;
                    }
                }
            }
        }

        /// <summary>
        /// Only the first call after a hover resets the timer, because logicCard is cleared here;
        /// later calls leave the fade-out running.
        /// </summary>
        private void RemoveCard()
        {
            if (this.logicCard != null)
            {
                this.timerAccum = TimeSpan.Zero;
                this.logicCard = null;
            }
        }
    }
}
