/*
 * Font names; the FontAsset attribute points them at Content/Assets/Fonts/.
 */
using WaveEngine.Extensions.Resources;

namespace DBM.Resources
{
    [FontAsset(
        Path = "Content/Assets/Fonts/")]
    public enum Fonts
    {
        f04b03,
        arcadepix,
        arcadepix2,
        bookman_old_style
    }
}
