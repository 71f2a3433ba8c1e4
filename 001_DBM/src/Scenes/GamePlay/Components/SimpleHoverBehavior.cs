/*
 * Raises HoverIn and HoverOut as the pointer moves on and off the card manager's cards. On each
 * frame in which the scene accepts input, it finds the card under the pointer and compares it with
 * the card found on the previous frame.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using System;
    using WaveEngine.Framework;
    using DBM.Common;
    using DBM.Common.Entities;
    using WaveEngine.Common.Math;
    using WaveEngine.Framework.Services;
    using DBM.Common.Layers;
    using WaveEngine.Framework.Physics2D;

    public class SimpleHoverBehavior : Behavior
    {
        [RequiredComponent(false)]
        protected CardManagerComponent cardManagerComponent;

        private CardEntity previousSelectedEntity;

        public EventHandler<CardEntity> HoverIn;
        public EventHandler<CardEntity> HoverOut;
        public SimpleHoverBehavior()
        {
        }
        protected override void Update(TimeSpan gameTime)
        {
            DBMBaseScene scene = this.Owner.Scene as DBMBaseScene;
            if (scene != null && scene.InputEnable())
            {
                Vector2 position = scene.GetPosition();
                CardEntity selectedCard = CheckAllColliders(position);

                if (selectedCard != null)
                {
                    // HoverIn fires only when the card under the pointer has changed and the new
                    // card is visible with some global opacity. Moving from one card to another
                    // raises HoverIn for the new card before HoverOut for the old one.
                    if (!selectedCard.Equals(this.previousSelectedEntity) && selectedCard.IsVisible && selectedCard.Transform2D.GlobalOpacity > 0)
                    {
                        this.HoverIn.Invoke(this, selectedCard);
                    }
                }

                if (this.previousSelectedEntity != null && this.previousSelectedEntity != selectedCard)
                {
                    this.HoverOut.Invoke(this, this.previousSelectedEntity);
                }
                
                // Stored even when HoverIn was not raised, so the next frame compares against
                // whatever card was under the pointer.
                this.previousSelectedEntity = selectedCard;
            }
        }

        private CardEntity CheckAllColliders(Vector2 touchPosition)
        {
            CardEntity selectedEntity = null;

            
            // Cards are tested in collection order and the first hit wins; each card must carry a
            // RectangleCollider2D.
            foreach (CardEntity card in this.cardManagerComponent.Cards)
            {
                bool collided = card.Entity.FindComponent<RectangleCollider2D>().Contain(touchPosition);
                if (collided)
                {
                    selectedEntity = card;
                    break;
                }
            }


            return selectedEntity;
        }
    }
}
