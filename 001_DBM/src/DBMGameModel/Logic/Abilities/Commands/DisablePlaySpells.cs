/*
 * Turns off spell play for one boss and, as an IUndoableCommand, can turn it back on. SetTarget
 * takes the first Boss offered. Execute sets the boss's DisablePlaySpells flag and Undo clears it.
 */
using DBMGameModel.Logic.Abilities.Commands.Interfaces;
namespace DBMGameModel.Logic.Abilities.Commands
{
    public class DisablePlaySpells : BaseCommand, IUndoableCommand
    {
        [RequiredTarget]
        public Boss Target1;

        public DisablePlaySpells(AbilityUnit ability) : base(ability)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool result = false;
            if (target is Boss && this.Target1 == null)
            {
                this.Target1 = (target as Boss);
                result = true;
            }
            return result;
        }

        public override void Clear()
        {
            this.Target1 = null;
        }

        public override void Undo(GameBoard gameboard)
        {
            // Undo writes false rather than restoring the value seen before Execute, so a boss
            // already barred from spells is freed by Undo too. Both methods do nothing when no
            // target is set.
            if (this.Target1 != null)
            {
                this.Target1.DisablePlaySpells = false;
            }
        }

        public override void Execute(GameBoard gameboard)
        {
            if (this.Target1 != null)
            {
                this.Target1.DisablePlaySpells = true;
            }
        }

        public override string ToString()
        {
            return string.Format("Disable spells for [{0}]", LogicStrings.NameOrDefault(this.Target1, 0));
        }

        public override void SetParameters(string[] parameters)
        {
        }
    }
}
