
/*
 * Dungeon-room target provider. The owner-less constructor turns HasOnboardVisibleTargets off; the
 * Boss overload keeps the base setting.
 */
namespace DBMGameModel.Logic.Abilities.Targets {
    public class BossDungeon : RoomInDungeon {
        public BossDungeon(Boss bossOwner, AbilityUnit ability)
            : base(bossOwner, ability) {
        }

        public BossDungeon(AbilityUnit ability)
            : base(ability) {
            HasOnboardVisibleTargets = false;
        }
    }
}
