using System;

namespace WaveEngine.Extensions.Resources
{
    /// <summary>
    /// An attribute used to design an enum whose
    /// values must be loaded as wave sound assets.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, Inherited = false, AllowMultiple = false)]
    public class WAVAssetAttribute : LoadableFilesAttribute
    {
        /// <summary>
        /// Sound enums load wav.wpk files, with no path and not global.
        /// </summary>
        public WAVAssetAttribute()
        {
            IsGlobalAsset = false;
            Path = null;
            Formats = new String[] { "wav.wpk" };
        }
    }
}
