using System;

namespace WaveEngine.Extensions.Resources
{
    /// <summary>
    /// An attribute used to design an enum whose
    /// values must be loaded as png texture assets.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, Inherited = false, AllowMultiple = false)]
    public class PNGAssetAttribute : LoadableFilesAttribute
    {
        public PNGAssetAttribute()
        {
            // With Path null, Path + value name + ".png" is just the name plus the extension; for
            // example, Logo gives "Logo.png".
            IsGlobalAsset = false;
            Path = null;
            Formats = new String[] { "png" };
        }
    }
}
