/*
 * Spell card data adding an ability and a privately set category.
 */
using DBMGameModel.Logic;

namespace DBMGameModel.Info
{
    public class SpellInfo : CardInfo
    {
        public SpellCategory SpellCategory { get; private set; }
        public AbilityInfo Ability { get; internal set; }
    }
}
