/*
 * Logged choice of card types to draw; the list is kept by reference, so later changes the caller
 * makes to it show in the log.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    using DBMGameModel.Logic.Abilities;
    using System.Collections.Generic;

    public class ChooseCardTypeToDrawAction : ActionBase
    {
        public List<CardTypes> CardTypes;

        public ChooseCardTypeToDrawAction(int nextStep, string byBoss, List<CardTypes> cardTypes)
            : base(nextStep, byBoss)
        {
            this.CardTypes = cardTypes;
        }
    }
}
