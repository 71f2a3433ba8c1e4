/*
 * Turns card data from CardInfoService into CardEntity objects for display. Lookups go either by
 * id strings built as "BMA" plus a zero-padded number, or by deck. The resulting infos are wrapped
 * in Room, Spell, Boss or Hero logic cards and then in a CardEntity. CreateInGameCard is the
 * shared path that picks the entity class, places the card and bounds its ScaleBehavior. Every
 * method is static, and the lookup methods fetch the service from WaveServices on each call.
 */
using System.Collections.Generic;
using System.Linq;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Services;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using WaveEngine.Framework.Services;
using WaveEngine.Common.Math;
using System;
using WaveEngine.Framework;
using DBM.Scenes.GamePlay;
using DBM.Scenes.GamePlay.Entities;
using WaveEngine.Common.Graphics;
using DBM.Resources;
using WaveEngine.Components.UI;
using WaveEngine.Components.Graphics2D;
using DBM.Common.Components;

namespace DBM.Factories
{
    /// <summary>
    /// Factory of Cards.
    /// </summary>
    public class CardsFactory
    {
        /// <summary>
        /// Gets the card back.
        /// </summary>
        /// <returns>The card back.</returns>
        /// <param name="position">Position.</param>
        /// <param name="localScale">Local Scale.</param>
        public static CardEntity GetBackCard(System.Type cardType, Vector2 position, float localScale = 1.0f)
        {
            CardInfoService cardInfoService = WaveServices.GetService<CardInfoService>();

            // Only Room and Spell get a logic card, each built from a fixed card id. Any other
            // type leaves logicCard null, and that null is passed on to CreateInGameCard as it is.
            ILogicCard logicCard = null;
            if (cardType == typeof(Room))
            {
                logicCard = new Room((RoomInfo)cardInfoService.GetCardInfo("BMA009"), -1);
            }
            else if (cardType == typeof(Spell))
            {
                logicCard = new Spell((SpellInfo)cardInfoService.GetCardInfo("BMA041"), -1);
            }

            // Built on the side-panel layer at draw order 0.1, then set face down through
            // FlipBehavior, so the card shows its back rather than the fixed card's face.
            CardEntity cardEntity = CreateInGameCard(logicCard, position, CustomLayers.SidePanelLayer, 0.1f, localScale);
            cardEntity.FlipBehavior.IsFaceUp = false;
            
            return cardEntity;
        }
        
        /// <summary>
        /// Gets the card.
        /// </summary>
        /// <returns>The card.</returns>
        /// <param name="index">Index.</param>
        public static CardEntity GetCard(int index)
        {
            CardInfoService cardInfoService = WaveServices.GetService<CardInfoService>();
            // The 000 format pads to at least three digits: index 7 gives "BMA007", index 1234
            // gives "BMA1234". The explicit cast throws InvalidCastException if the info for that
            // id is of another type.
            string id = string.Format("BMA{0:000}", index);

            // Calls the CardEntity constructor directly, so no position or scale bounds are set,
            // unlike cards made through CreateInGameCard.
            return new CardEntity(new Room((RoomInfo)cardInfoService.GetCardInfo(id), -1), 1, 0.0f);
        }

        /// <summary>
        /// Gets the cards.
        /// </summary>
        /// <returns>The cards.</returns>
        /// <param name="count">Count.</param>
        public static List<CardEntity> GetCards(int count, int from = 0)
        {
            CardInfoService cardInfoService = WaveServices.GetService<CardInfoService>();
            var decks = new List<GameDecks>
            {
                GameDecks.BaseDeck,
            };
            // Only the base deck is queried, so cards from other decks never appear here.
            var cards = cardInfoService.GetCardInfoFromDeck(decks);

            var result = new List<CardEntity>();
            // Skip and Take page through the deck in its returned order. From 10 and count 5
            // yields entries 10 to 14 (zero-based), fewer if the deck runs out, and none if from
            // is past its end.
            foreach (var cardInfo in cards.Skip(from).Take(count))
            {
                // Each info is matched to its logic class. Infos of any other type are dropped, so
                // the list can hold fewer than count entries.
                if (cardInfo is RoomInfo)
                {
                    result.Add(new CardEntity(new Room(cardInfo as RoomInfo, -1), 1, 0.0f));
                }
                else if (cardInfo is SpellInfo)
                {
                    result.Add(new CardEntity(new Spell(cardInfo as SpellInfo, -1), 1, 0.0f));
                }
                else if (cardInfo is BossInfo)
                {
                    result.Add(new CardEntity(new Boss(cardInfo as BossInfo, -1), 1, 0.0f));
                }
                else if (cardInfo is HeroInfo)
                {
                    result.Add(new CardEntity(new Hero(cardInfo as HeroInfo, -1), 1, 0.0f));
                }
            }

            return result;
        }

		/// <summary>
		/// Gets the bosses.
		/// </summary>
		/// <returns>The bosses.</returns>
		/// <param name="count">Count.</param>
		public static List<CardEntity> GetBosses(int count)
		{
            CardInfoService cardInfoService = WaveServices.GetService<CardInfoService>();
			var result = new List<CardEntity>();
			for (int i = 0; i < count; i++) {
				// Ids start at BMA001 because of i+1, so count 3 reads BMA001 to BMA003. Each info
				// is cast to BossInfo, and a count of 0 or less returns an empty list.
				var expected = new Boss((BossInfo)cardInfoService.GetCardInfo(string.Format("BMA{0:000}", i+1)), -1);

				var cardInfo = CreateDetailCard(expected);

				result.Add(cardInfo);
			}

			return result;
		}

        /// <summary>
        /// Creates the detail card.
        /// </summary>
        /// <returns>The detail card.</returns>
        /// <param name="logicCard">Logic card.</param>
        public static CardEntity CreateDetailCard(ILogicCard logicCard)
        {
            // Detail cards sit at the origin on the top-cards layer with draw order 0 and scale 1.
            // CreateInGameCard therefore gives them a scale range of 0.5 to 1.
            return CreateInGameCard(logicCard, Vector2.Zero, CustomLayers.TopCardsLayer, 0, 1);
        }

        /// <summary>
        /// Creates the in game card.
        /// </summary>
        /// <returns>The in game card.</returns>
        /// <param name="logicCard">Logic card.</param>
        /// <param name="position">Position.</param>
        /// <param name="localScale">Local scale.</param>
        /// <param name="localDrawOrder">Local draw order.</param>
        public static CardEntity CreateInGameCard(ILogicCard logicCard, Vector2 position, System.Type layerType, 
            float localDrawOrder = 0.1f, float localScale = 0.4f, bool attachedItem = true)
        {
            CardEntity cardEntity;
            // Hero cards need HeroCardEntity. Every other logic card, a null one included, falls
            // through to the plain CardEntity.
            if (logicCard is Hero)
            {
                cardEntity = new HeroCardEntity(logicCard as Hero, layerType, localScale, localDrawOrder);
            }
            else 
            {
                cardEntity = new CardEntity(logicCard, layerType, localScale, localDrawOrder);
            }
            // The scale range tops out at the given scale and bottoms out at 0.5 or lower. Scale 1
            // gives 0.5 to 1, while the default 0.4 gives 0.4 to 0.4, a fixed size.
            cardEntity.ScaleBehavior.MaxScale = new Vector2(localScale);
            cardEntity.ScaleBehavior.MinScale = new Vector2(Math.Min(0.5f, localScale));
            cardEntity.Transform2D.LocalPosition = position;

            return cardEntity;
        }

        /// <summary>
        /// Creates the slot room in game card.
        /// </summary>
        /// <returns>The slot room in game card.</returns>
        /// <param name="logicCard">Logic card.</param>
        /// <param name="position">Position.</param>
        /// <param name="layerType">Layer type.</param>
        /// <param name="localDrawOrder">Local draw order.</param>
        /// <param name="localScale">Local scale.</param>
        public static SlotRoomCardEntity CreateSlotRoomInGameCard(Room logicCard, Vector2 position, System.Type layerType,
            float localDrawOrder = 0.1f, float localScale = 0.4f)
        {
            SlotRoomCardEntity cardEntity = new SlotRoomCardEntity(logicCard, layerType, localScale, localDrawOrder);
            // Reversed from CreateInGameCard: the given scale is the minimum and 0.5 the maximum,
            // so the default 0.4 lets a slot card grow to 0.5.
            cardEntity.ScaleBehavior.MinScale = new Vector2(localScale);
            cardEntity.ScaleBehavior.MaxScale = new Vector2(0.5f);
            cardEntity.Transform2D.LocalPosition = position;

            return cardEntity;
        }
    }
}
