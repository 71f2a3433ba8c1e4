/*
 * Reads one sprite's pixel size from a sprite sheet. It loads the sheet asset, looks up the sprite
 * by name, unloads the sheet by its path, and returns the width and height of the sprite's
 * rectangle.
 */
using DBM.Scenes;
using WaveEngine.Components.UI;
using WaveEngine.Framework;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;
using DBM.Services;

namespace DBM.Extensions
{
    public static class ScenesExtensions
    {
        public static Vector2 GetTextureSize(this Scene scene, TextureAtlasInfo atlasInfo)
        {
            var data = scene.Assets.LoadAsset<SpriteSheet>(atlasInfo.TexturePath).SpriteDictionary[atlasInfo.TextureName];
            scene.Assets.UnloadAsset(atlasInfo.TexturePath);
            return new Vector2(data.Rectangle.Width, data.Rectangle.Height);
        }
    }
}
