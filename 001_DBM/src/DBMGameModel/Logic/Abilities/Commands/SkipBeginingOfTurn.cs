/*
 * Ability command bound to one boss whose Execute changes nothing on the game board or the boss.
 * Only its target binding, Clear and description do any work, and Undo throws
 * NotSupportedException.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class SkipBeginingOfTurn : BaseCommand
    {
        [RequiredTarget]
        public Boss Target1;

        public SkipBeginingOfTurn(AbilityUnit ability)
            : base(ability)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool isSetted = false;
            // Non-Boss targets, and any boss after the first, return false.
            if (target is Boss && Target1 == null)
            {
                this.Target1 = target as Boss;
                isSetted = true;
            }
            return isSetted;
        }

        public override void Clear()
        {
            this.Target1 = null;
        }
        public override void Undo(GameBoard gameboard)
        {
            throw new System.NotSupportedException();
        }
        /// <summary>
        /// Empty, so running this command has no effect on game state.
        /// </summary>
        public override void Execute(GameBoard gameboard)
        {
        }


        public override string ToString()
        {

            return string.Format("Skip Beginning of Turn of [{0}]",
                this.Target1.NameOrDefault());

        }

        public override void SetParameters(string[] parameters)
        {

        }
    }
}
