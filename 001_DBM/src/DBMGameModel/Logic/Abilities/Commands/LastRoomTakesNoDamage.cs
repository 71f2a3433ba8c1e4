/*
 * Shields the room on top of slot 0 of a boss's dungeon from damage through the
 * IPassiveDamageCommand methods rather than through Execute, which does nothing. SetTarget keeps
 * the first Boss offered.
 */
using DBMGameModel.Logic.Abilities.Commands.Interfaces;
using System.Linq;
namespace DBMGameModel.Logic.Abilities.Commands
{
    public class LastRoomTakesNoDamage : BaseCommand, IPassiveDamageCommand
    {
        [RequiredTarget]
        public Boss Boss;

        public LastRoomTakesNoDamage(AbilityUnit ability) : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool result = false;
            if (target is Boss && this.Boss == null)
            {
                this.Boss = (target as Boss);
                result = true;
            }
            return result;
        }

        public override void Clear()
        {
            this.Boss = null;
        }

        public override void Undo(GameBoard gameboard)
        {
        }

        public override void Execute(GameBoard gameboard)
        {
        }

        public override string ToString()
        {
            return string.Format("Last room from [{0}] to take no damage", LogicStrings.NameOrDefault(this.Boss, 0));
        }

        public int GetPassiveDamage(GameBoard gameboard, Room room)
        {
            // No damage is added to any room.
            return 0;
        }

        public int GetPassiveMultiPlier(GameBoard gameboard, Room room)
        {
            // Returns 0 for the top room of Dungeon[0] and 1 for every other room, compared by
            // reference; the null check keeps a null room argument from matching an empty slot.
            if (this.Boss.Dungeon[0].TopRoom != null && this.Boss.Dungeon[0].TopRoom == room)
            {
                return 0;
            }
            return 1;
        }
    }
}
