// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.Collections.Generic;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;

namespace WaveEngine.Framework.Graphics
{
    /// <summary>
    /// A sprite atlas. There are no art files: a loaded sheet is a blank placeholder whose texture and every
    /// sprite asked for (by name) measure PlaceholderSize x PlaceholderSize.
    /// </summary>
    public class SpriteSheet
    {
        internal const int PlaceholderSize = 100;

        internal SpriteSheet(string path)
        {
            this.Path = path;
            this.Texture = new Texture2D { Width = PlaceholderSize, Height = PlaceholderSize, Name = path };
            this.SpriteDictionary = new SpriteDictionary();
        }

        internal string Path { get; private set; }

        public Texture2D Texture { get; private set; }

        public SpriteDictionary SpriteDictionary { get; private set; }
    }

    /// <summary>The sprites of a sheet by name (each name gets a placeholder sprite when first asked for).</summary>
    public class SpriteDictionary
    {
        private readonly Dictionary<string, SpriteSheetResource> sprites = new Dictionary<string, SpriteSheetResource>();

        public SpriteSheetResource this[string name]
        {
            get
            {
                SpriteSheetResource resource;
                if (!this.sprites.TryGetValue(name, out resource))
                {
                    resource = new SpriteSheetResource(name, new Rectangle(0, 0, SpriteSheet.PlaceholderSize, SpriteSheet.PlaceholderSize));
                    this.sprites.Add(name, resource);
                }

                return resource;
            }
        }
    }

    public class SpriteSheetResource
    {
        internal SpriteSheetResource(string name, Rectangle rectangle)
        {
            this.Name = name;
            this.Rectangle = rectangle;
        }

        public string Name { get; private set; }

        public Rectangle Rectangle { get; private set; }
    }
}
