/*
 * Spell categories; None is first and so the default value.
 */
namespace DBMGameModel.Logic
{
    public enum SpellCategory
    {
        None,
        SummonToDungeon,
        NullAction,
        BullAction,
        DebuffDamage
    }
}
