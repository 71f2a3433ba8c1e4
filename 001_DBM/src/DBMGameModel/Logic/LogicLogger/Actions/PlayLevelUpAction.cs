/*
 * Logged boss level-up play; PlayBossLevelUpAbility stores its PlayCardAbilityModel in
 * SpellCardModel.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    using DBMGameModel.Logic.OnlineModels;

    public class PlayLevelUpAction : ActionBase
    {
        public PlayCardAbilityModel SpellCardModel;

        public PlayLevelUpAction(int nextStep, string byBoss, PlayCardAbilityModel spellCardModel)
            : base(nextStep, byBoss)
        {
            this.SpellCardModel = spellCardModel;
        }
    }
}
