/*
 * Opens a zoomed detail view of one logic card or a group of cards, but only while no detail
 * entity is shown; otherwise the call is ignored. The item's runtime type decides how the shown
 * entity is built. The result is passed to the inherited Show task, which is run at once.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using DBM.Common.Entities;
    using DBM.Factories;
    using DBM.Scenes.GamePlay.Entities;
    using DBMGameModel.Logic;
    using System;
    using System.Collections.Generic;
    using WaveEngine.Common.Math;
    using WaveEngine.Framework;
    using WaveEngine.Framework.UI;

    public class CardZoomComponent : BaseZoomComponent
    {
        public void ShowZoom<T>(T item, Vector2 position, Vector2 maxScale, HorizontalAlignment aligment, Action closingAction = null, Action openAction = null, Entity fromEntity = null)
        {
            if (this.detailEntity == null)
            {
                // The first matching type test wins, so an item that passes more than one test is
                // handled by the earliest branch. A single card is built at maxScale.X.
                if (item is ILogicCard) // be careful here, order of IFs is relevant
                {
                    Entity cardEntity = CardsFactory.CreateInGameCard(item as ILogicCard, Vector2.Zero, Common.Layers.CustomLayers.TopCardsLayer, -2f, maxScale.X, false).Entity;
                    Show(cardEntity, position, maxScale, aligment, openAction, closingAction, fromEntity).Run();
                }
                else if (item is IEnumerable<CardEntity>) 
                {
                    // Existing card entities go into a 400 by 600 slot detail, and the slot entity
                    // itself is passed as the source entity in place of fromEntity.
                    SlotDetailEntity slotDetailzEntity = new SlotDetailEntity(item as IEnumerable<CardEntity>, 400f, 600f, maxScale.X, -1f);
                    Show(slotDetailzEntity.Entity, position, maxScale, aligment, openAction, closingAction, slotDetailzEntity.Entity).Run();
                }
                else if (item is IEnumerable<ILogicCard>)
                {
                    List<CardEntity> cardEntities = new List<CardEntity>();

                    foreach (ILogicCard card in item as IEnumerable<ILogicCard>)
                    {
                        // Each logic card gets a new in-game card at scale 1, and the cards are
                        // then grouped the same way as in the branch above.
                        cardEntities.Add(CardsFactory.CreateInGameCard(card, Vector2.Zero, Common.Layers.CustomLayers.TopCardsLayer, -2f, 1f, false));
                    }

                    SlotDetailEntity slotDetailzEntity = new SlotDetailEntity(cardEntities, 400f, 600f, maxScale.X, -1f);
                    Show(slotDetailzEntity.Entity, position, maxScale, aligment, openAction, closingAction, slotDetailzEntity.Entity).Run();
                }
                else
                {
                    // An item that matches none of the three types throws an ArgumentException.
                    throw new ArgumentException(string.Format("CardZoomComponent called for unknown entity: {0}", item));
                }
            }
        }
    }
}
