/*
 * Condition that holds when the player owning the ability has level up unlocked, and is false when
 * the board finds no owner player.
 */
using DBMGameModel.Info;
namespace DBMGameModel.Logic.Abilities.Conditions
{
    public class LevelUpIsActive : BaseCondition
    {
        [RequiredParameter]
        public RoomInfo.RoomTypes RoomType;

        [RequiredParameter]
        public bool IsAdvanced;

        public LevelUpIsActive(AbilityUnit ability) : base(ability)
        {
        }

        public override bool CheckCondition(GameBoard gameboard)
        {
            // Starts at false so a missing owner fails the condition instead of throwing.
            bool isLevelUpUnlocked = false;
            Boss ownerPlayer = gameboard.GetOwnerPlayer(this.ability.AbilityOwner);
            if (ownerPlayer != null)
            {
                isLevelUpUnlocked = ownerPlayer.IsLevelUpUnlocked;
            }
            return isLevelUpUnlocked;
        }

        public override void Setup(string[] parameters)
        {
        }

        public override string ToString()
        {
            return string.Format("Is level up unlocked", new object[0]);
        }
    }
}
