/*
 * Condition on the last room built by the player who owns the ability: such a room must exist and
 * must fit the level and type read in Setup, where Any for either skips that test.
 */
using DBMGameModel.Info;
using System;
using System.Linq;
namespace DBMGameModel.Logic.Abilities.Conditions
{
    public class LastBuiltRoomIs : BaseCondition
    {
        [RequiredParameter]
        public RoomLevels RoomLevel;

        [RequiredParameter]
        public RoomTypes RoomType;

        public LastBuiltRoomIs(AbilityUnit ability) : base(ability)
        {
        }

        public override bool CheckCondition(GameBoard gameboard)
        {
            bool result = false;
            Room lastRoomBuilded = gameboard.GetOwnerPlayer(this.ability.AbilityOwner).LastRoomBuilded;
            result = (lastRoomBuilded != null);
            if (result && this.RoomLevel != RoomLevels.Any)
            {
                // Parsed as (RoomLevel == Advanced) == IsAdvanced: Advanced matches an advanced
                // room, and any other non-Any level matches a room that is not advanced.
                result = (this.RoomLevel == RoomLevels.Advanced == lastRoomBuilded.IsAdvanced);
            }
            if (result && this.RoomType != RoomTypes.Any)
            {
                // Types are compared by their names through ToString.
                result = (this.RoomType.ToString() == lastRoomBuilded.RoomType.ToString());
            }
            return result;
        }

        public override void Setup(string[] parameters)
        {
            this.RoomLevel = (RoomLevels)Enum.Parse(typeof(RoomLevels), parameters[0]);
            this.RoomType = (RoomTypes)Enum.Parse(typeof(RoomTypes), parameters[1]);
        }

        public override string ToString()
        {
            return string.Format("Last build Room is [{0}] [{1}]", this.RoomLevel, this.RoomType);
        }
    }
}
