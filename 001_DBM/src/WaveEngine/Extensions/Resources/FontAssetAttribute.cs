using System;

namespace WaveEngine.Extensions.Resources
{
    /// <summary>
    /// An attribute used to design an enum whose
    /// values must be loaded as font assets.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, Inherited = false, AllowMultiple = false)]
    public class FontAssetAttribute : LoadableFilesAttribute
    {
        /// <summary>
        /// Font enums load TTF.wpk files, with no path and not global.
        /// </summary>
        public FontAssetAttribute()
        {
            IsGlobalAsset = false;
            Path = null;
            Formats = new String[] { "TTF.wpk" };
        }
    }
}
