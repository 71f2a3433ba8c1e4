// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Components.UI
{
    /// <summary>
    /// A text in a given layer, placed by its entity's Transform2D (the game sets LocalX/LocalY, scale...).
    /// Its child "TextEntity" holds the text's own Transform2D (the game sets its Origin).
    /// </summary>
    public class TextDrawableBlock : TextControl
    {
        public TextDrawableBlock(string name, Type layerType)
            : base(name, layerType, false)
        {
            this.entity.AddChild(new Entity("TextEntity").AddComponent(new Transform2D()));
        }

        public bool RichTextEnabled { get; set; }

        public float LineSpacing { get; set; }

        public string FontPath { get; set; }
    }
}
