/*
 * Spell target options; Player is first and so the default.
 */
namespace DBMGameModel.Info
{
    public enum AISpellTarget
    {
        Player,
        All,
        Hero,
        Enemy,
    }
}
