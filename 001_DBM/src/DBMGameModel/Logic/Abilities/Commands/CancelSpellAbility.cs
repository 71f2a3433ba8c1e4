/*
 * Cancels the pending ability transaction that belongs to a target spell. Undo does nothing, so
 * the cancellation stays in effect.
 */
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class CancelSpellAbility : BaseCommand
    {
        [RequiredTarget]
        public Spell Target1;

        #region Constructors

        public CancelSpellAbility(AbilityUnit ability)
            : base(ability)
        {
        }

        #endregion

        #region Public Methods

        public override bool SetTarget(ILogicCard target)
        {
            bool ret = false;
            if (target is Spell && this.Target1 == null)
            {
                this.Target1 = target as Spell;
                ret = true;
            }

            return ret;
        }

        public override void Clear()
        {
            this.Target1 = null;
        }

        public override void Undo(GameBoard gameboard)
        {
        }

        public override void Execute(GameBoard gameboard)
        {
            // First throws InvalidOperationException if no pending transaction is owned by
            // Target1. If several are, only the first one is cancelled.
            gameboard.PendingAbilityTransactions.First(t => t.AbilityOwner == this.Target1).Cancel();
        }

        public override string ToString()
        {
            return string.Format("Cancel [{0}] ability", LogicStrings.NameOrDefault(this.Target1));
        }

        #region Necesssary declaration because of design

        public override void SetParameters(string[] parameters)
        {
        }

        #endregion

        #endregion
    }
}
