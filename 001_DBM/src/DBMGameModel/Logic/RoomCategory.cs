/*
 * Room damage categories; None is first and so the default value.
 */
namespace DBMGameModel.Logic
{
    public enum RoomCategory
    {
        None,
        FallingDamage,
        MediumMonsterDamage,
        UndeadDamage,
        GeneralPhysicalDamage,
        BigMonsterDamage,
        GeneralMagicDamage
    }
}
