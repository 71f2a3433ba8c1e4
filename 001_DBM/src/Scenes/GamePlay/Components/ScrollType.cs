/*
 * Scroll direction, Horizontal or Vertical; Horizontal is the default value.
 */
namespace DBM.Scenes.GamePlay.Components
{
    public enum ScrollType
    {
        Horizontal,
        Vertical
    }
}
