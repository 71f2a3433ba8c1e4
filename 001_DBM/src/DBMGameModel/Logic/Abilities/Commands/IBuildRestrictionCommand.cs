/*
 * Lets a command decide whether a given room may be built.
 */
namespace DBMGameModel.Logic.Abilities.Commands
{
    public interface IBuildRestrictionCommand
    {
        bool CanRoomBeBuilt(Room roomToBuild);
    }
}
