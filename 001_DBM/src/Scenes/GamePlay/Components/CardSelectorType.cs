/*
 * Card selector modes; Default is first and so the default value.
 */
namespace DBM.Scenes.GamePlay.Components
{
    public enum CardSelectorType
    {
        Default,
        Rearrange,
        Blind,
        Tutorial
    }
}
