// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
//
// Hook for drawables (screen record): a Drawable2D's Draw(TimeSpan) is called in the draw pass while the
// component is active, its entity and all the entity's parents are visible, and its scene is drawn. Nothing is
// rendered: a drawable reports what it shows by calling RecordDrawn(content) from Draw (content = its text, or
// its sprite/texture name); the entry gets the entity path, the drawable's type name and the owner's Transform2D
// rectangle on the virtual screen (or RecordDrawn(content, rectangle) to give one). A drawable that records
// nothing (e.g. one written in the game) gets one entry with no content. Graphics.ScreenRecord.LastFrame lists
// the entries of the last DrawFrame, back to front.
using System;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Framework
{
    public abstract class Drawable2D : Drawable
    {
        protected Drawable2D()
            : this(null, DefaultLayers.Alpha)
        {
        }

        protected Drawable2D(Type layerType)
            : this(null, layerType)
        {
        }

        protected Drawable2D(string name, Type layerType)
            : base(name)
        {
            this.LayerType = layerType ?? DefaultLayers.Alpha;
        }

        public Type LayerType { get; set; }

        public abstract void Draw(TimeSpan gameTime);

        /// <summary>Records that this drawable showed content, over its owner's Transform2D rectangle.</summary>
        internal void RecordDrawn(string content)
        {
            this.RecordDrawn(content, null);
        }

        /// <summary>Records that this drawable showed content over the given virtual-screen rectangle.</summary>
        internal void RecordDrawn(string content, RectangleF rectangle)
        {
            this.RecordDrawn(content, (RectangleF?)rectangle);
        }

        private void RecordDrawn(string content, RectangleF? rectangle)
        {
            Entity owner = this.Owner;
            Transform2D transform = owner.FindComponent<Transform2D>(false);
            ScreenRecord.Add(() => new ScreenRecordEntry(
                owner.Path,
                this.GetType().Name,
                content,
                rectangle ?? (transform != null ? transform.ScreenRectangle : new RectangleF(0, 0, 0, 0)),
                transform != null ? transform.GlobalOpacity : 1));
        }
    }
}
