/*
 * Ability command that sets the treasure multiplier of every slot in a boss's dungeon to Number.
 * Undo sets every slot's multiplier back to 1, whatever it held before Execute. The boss is bound
 * once through SetTarget, and Clear unbinds it.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class MultiplyTreasuresDungeon : BaseCommand
    {
        [RequiredTarget]
        public Boss Target1;
        [RequiredParameter]
        public int Number;

        public MultiplyTreasuresDungeon(AbilityUnit ability)
            : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
            // parameters[0] must parse as an integer, and that value becomes the multiplier for
            // all slots.
            this.Number = Int32.Parse(parameters[0]);

        }
        public override bool SetTarget(ILogicCard target)
        {
            bool isSetted = false;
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
            foreach (var slot in this.Target1.Dungeon)
                slot.TreasuresMultiplier = 1;
        }
        public override void Execute(GameBoard gameboard)
        {
            // The multiplier is assigned, not multiplied. Running the command twice with Number 2
            // leaves each slot at 2, not 4.
            foreach (var slot in this.Target1.Dungeon)
                slot.TreasuresMultiplier = Number;
        }


        public override string ToString()
        {
            return string.Format("Mutiply by [{0}] the treasure value of [{1}] dungeon",
                this.Number,
                this.Target1.NameOrDefault());

        }
    }
}
