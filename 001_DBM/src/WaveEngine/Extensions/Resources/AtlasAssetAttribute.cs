using System;

namespace WaveEngine.Extensions.Resources
{
    /// <summary>
    /// An attribute used to design an enum whose
    /// values must be loaded as atlas assets.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, Inherited = false, AllowMultiple = false)]
    public class AtlasAssetAttribute : LoadableFilesAttribute
    {
        /// <summary>
        /// Atlas enums load spritesheet.wpk files, with no path and not global.
        /// </summary>
        public AtlasAssetAttribute()
        {
            IsGlobalAsset = false;
            Path = null;
            Formats = new String[] { "spritesheet.wpk" };
        }
    }
}
