/*
 * Message carrying only a spell battle hash string. It has no ToString of its own, so it logs as
 * its type name.
 */
namespace DBMGameModel.Logic.OnlineModels
{
    public class SpellBattleReadyModel : MessageBaseModel
    {
        public string SpellBattleHash;
    }
}
