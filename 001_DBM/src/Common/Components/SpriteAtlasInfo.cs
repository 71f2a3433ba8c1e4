using Newtonsoft.Json;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Framework.Services;
using DBM.Services;

namespace DBM.Common.Components
{
    /// <summary>
    /// Sprite atlas information.
    /// </summary>
    public class SpriteAtlasInfo : SpriteAtlas
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SpriteAtlas"/> class.
        /// </summary>
        public SpriteAtlasInfo(TextureAtlasInfo textureAtlasInfo)
            : base(textureAtlasInfo.TexturePath, textureAtlasInfo.TextureName)
        {
            // The base constructor takes only path and name, so the global-asset flag is copied
            // from the description here.
            this.IsGlobalAsset = textureAtlasInfo.IsGlobalAsset;
        }
        #endregion
    }
}
