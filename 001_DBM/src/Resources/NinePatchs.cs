/*
 * Names the nine-patch images, split into in-game and navigation sets, both read as PNG assets
 * from the same Directories.NINE_PATCH folder.
 */
using WaveEngine.Extensions.Resources;

namespace DBM.Resources
{
    public class NinePatchs
    {
        [PNGAsset(Path = Directories.NINE_PATCH)]
        public enum InGame
        {
            bg_levelup_banner,
            progress_green,
            progress_yellow
        }

        [PNGAsset(Path = Directories.NINE_PATCH)]
        public enum Navigation
        {
            avatars_bg,
            code_area_act,
            code_area_inact,
            searching_bg,
            settings_slider_bg,
            settings_text_bg
        }
    }
}
