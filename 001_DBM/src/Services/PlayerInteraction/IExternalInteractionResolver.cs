/*
 * Requests player choices from outside the game logic and returns them through callbacks: the card
 * types to draw, the cards to discard, and the item to make active.
 */
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities;
using System;
using System.Collections.Generic;

namespace DBM.Services.PlayerInteraction
{
    public interface IExternalInteractionResolver
    {
        void ChooseCardToDraw(
            Action<IEnumerable<CardTypes>> callback, 
            int numberOfCards, 
            bool canAvoid = false);

        void ChooseCardsToDiscard(
            List<ILogicCard> options, 
            int ammount, 
            Action<List<LogicCardBase>> callback);

        void ChooseActiveItem(
            IEnumerable<Item> item, 
            Action<Item> callback);
    }
}
