/*
 * Asks a boss's player to pick one room from their own dungeon and then destroys the chosen room.
 * The choice goes through the boss's PlayerInteraction using a RoomInDungeon targeting built from
 * the boss and this ability. The destruction itself happens in the callback passed to
 * ResolveTarget. Undo throws.
 */
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class ChooseAndDestroyRoom : BaseCommand
    {
        [RequiredTarget]
        public Boss Target1;

        #region Constructors

        public ChooseAndDestroyRoom(AbilityUnit ability)
            : base(ability)
        {
        }

        #endregion

        #region Public Methods

        public override bool SetTarget(ILogicCard target)
        {
            bool ret = false;
            if (target is Boss && this.Target1 == null)
            {
                this.Target1 = target as Boss;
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
            // Throws, so the destruction cannot be reverted through this command.
            throw new System.NotSupportedException();
        }

        public override void Execute(GameBoard gameboard)
        {
            // With an empty dungeon nobody is asked and nothing is destroyed.
            if (this.Target1.DungeonSize > 0)
            {
                Targets.RoomInDungeon ability = new Targets.RoomInDungeon(this.Target1, this.Ability);
                Target1.PlayerInteraction.ResolveTarget(
                    ability,
                    selected =>
                        {
                            // A null selection destroys nothing. Otherwise only the first selected
                            // card is used, and the cast throws if that card is not a Room.
                            if (selected != null)
                            {
                                Room destroyRoom = (Room)selected.First();
                                gameboard.DestroyRoom(destroyRoom, false);
                            }
                        },
                    false);
            }
        }

        public override string ToString()
        {
            return string.Format("[{0}] choose and destroy one Room in his dungeon", LogicStrings.NameOrDefault(this.Target1));
        }

        #region Neccessary Declaration

        public override void SetParameters(string[] parameters)
        {
        }

        #endregion

        #endregion
    }
}
