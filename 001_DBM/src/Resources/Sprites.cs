/*
 * Names standalone PNG backgrounds and images, grouped by the common, loading and tutorial folders
 * that each enum's PNGAsset path points to.
 */
using WaveEngine.Extensions.Resources;

namespace DBM.Resources
{
	public class Sprites
	{
		[PNGAsset(Path = Directories.COMMON)]
		public enum Common
		{
			intro_bg,
			menu_bg,
			multiplayer_bg,
			gallery_bg,
			particle_01
		}

		[PNGAsset(Path = Directories.LOADING)]
		public enum Loading
		{
			loading_bg
		}
		
		[PNGAsset(Path = Directories.TUTORIAL)]
		public enum BackgroundMask
		{
			mascara_00,
			mascara_01,
			mascara_black
		}
	}
}
