/*
 * Ability command that calls UndoBuildRoom on one boss and leaves it to the boss which room is
 * returned. It binds the first Boss offered and takes no parameters. Undo throws
 * NotSupportedException, so this command cannot itself be reversed.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class UndoBuildRoom : BaseCommand
    {
        [RequiredTarget]
        public Boss Target1;

        public UndoBuildRoom(AbilityUnit ability)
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
        public override void Execute(GameBoard gameboard)
        {

            this.Target1.UndoBuildRoom();
        }


        public override string ToString()
        {

            return string.Format("Return face-down Room to [{0}] hand", this.Target1.NameOrDefault());

        }

        public override void SetParameters(string[] parameters)
        {
        }
    }
}
