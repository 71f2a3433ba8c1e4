/*
 * Logged discard from hand; cardsToDiscard keeps the caller's own list reference of integers.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    using System.Collections.Generic;

    public class DiscardCardsInHandAction : ActionBase
    {
        public List<int> cardsToDiscard;

        public DiscardCardsInHandAction(int nextStep, string byBoss, List<int> cardsToDiscard)
            : base(nextStep, byBoss)
        {
            this.cardsToDiscard = cardsToDiscard;
        }
    }
}
