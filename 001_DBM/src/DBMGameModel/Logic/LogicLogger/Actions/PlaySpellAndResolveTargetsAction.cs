/*
 * Logged spell play holding the PlayCardAbilityModel given to the logger's PlaySpell, with the
 * step and boss.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    using DBMGameModel.Logic.OnlineModels;

    public class PlaySpellAction : ActionBase
    {
        public PlayCardAbilityModel SpellCardModel;

        public PlaySpellAction(int nextStep, string byBoss, PlayCardAbilityModel spellCardModel)
            : base(nextStep, byBoss)
        {
            this.SpellCardModel = spellCardModel;
        }
    }
}
