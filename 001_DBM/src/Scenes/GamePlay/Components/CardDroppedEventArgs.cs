/*
 * Carries a dropped card and whether it landed in the hand; Handled and ContinueDraggingBehavior
 * are writable fields left for handlers to set.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using DBM.Common.Entities;

    public class CardDroppedEventArgs
    {
        public bool DroppedIntoHand { get; private set; }

        public CardEntity CardEntity { get; private set; }

        public bool Handled;

        public bool ContinueDraggingBehavior;

        public CardDroppedEventArgs(CardEntity cardEntity, bool droppedIntoHand)
        {
            this.CardEntity = cardEntity;
            this.DroppedIntoHand = droppedIntoHand;
        }
    }
}
