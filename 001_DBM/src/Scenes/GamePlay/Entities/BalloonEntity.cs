/*
 * Builds a balloon decorator: a sprite taken from the caller's atlas entry, with a rich-text block
 * as a child entity, plus fade, scale and writing-animation components. The shorter constructor
 * passes an empty name to the full one, which then creates an unnamed Entity. The same
 * UpdatableTextBlock feeds the text component, the writing animation and the child entity, so all
 * three act on one text block.
 */
namespace DBM.Scenes.GamePlay.Entities
{
    using DBM.Common.Components;
    using DBM.Common.Entities;
    using DBM.Common.Layers;
    using DBM.Resources;
    using DBM.Scenes.Tutorial.Behaviors;
    using System;
    using WaveEngine.Common.Math;
    using WaveEngine.Components.Graphics2D;
    using WaveEngine.Components.UI;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Extensions.Components;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Physics2D;

    public class BalloonEntity : BaseDecorator
    {
        public Transform2D Transform2D { get; private set; }

        public AnimatedWritingBehavior AnimatedWritingBehavior
        {
            // Looked up on the entity at every read rather than stored, so each call searches the
            // components again.
            get { return entity.FindComponent<AnimatedWritingBehavior>(true); }
        }

        public BalloonEntity(RectangleF rectangle, Enum gloveAtlas, Type layerType, TextAlignment alignment, bool isHidden = false, float textScale = 1f, float drawOrder = -1, float horizontalMargin = 0)
            : this(string.Empty, rectangle, gloveAtlas, layerType, alignment, isHidden, textScale, drawOrder, horizontalMargin)
        {
        }

        public BalloonEntity(string name, RectangleF rectangle, Enum gloveAtlas, Type layerType, TextAlignment alignment, bool isHidden = false, float textScale = 1f, float drawOrder = -1, float horizontalMargin = 0)
        {
            // Fraction of the balloon height taken off the text block's LocalY; with a height of
            // 100 the text's LocalY drops by 32.
            const float TextUpPosition = 0.32f;

            var position = new Vector2(rectangle.X, rectangle.Y);
            // The first two arguments are the text's local position, so the text starts 45% of the
            // width left of centre, e.g. X = -90 for a width of 200.
            var updatableTextBlock = new UpdatableTextBlock(rectangle.Width * -0.45f, 0f, layerType, -0.001f, textScale, false, Fonts.arcadepix);

            var tbData = updatableTextBlock.TextBlock;

            // Width shrinks as textScale grows: a scale of 1 gives the full rectangle width, 1.5
            // gives half of it and 0.8 gives 1.2 times it.
            tbData.Width = rectangle.Width * (2f - textScale);
            tbData.Height = rectangle.Height;
            tbData.RichTextEnabled = true;
            tbData.TextAlignment = alignment;
            tbData.LineSpacing = 6;
            tbData.TextWrapping = true;

            // Both offsets change the text block's own transform, so they add to the -0.45 × width
            // start position set above.
            tbData.Entity.FindComponent<Transform2D>(true).LocalX += horizontalMargin;
            tbData.Entity.FindComponent<Transform2D>(true).LocalY -= rectangle.Height * TextUpPosition;

            // isHidden only sets the starting opacity to 0; nothing in this constructor raises it
            // again. A centred origin makes Position the middle of the balloon.
            this.Transform2D = new Transform2D
            {
                Opacity = isHidden ? 0f : 1f,
                Origin = Vector2.Center,
                Position = position,
                DrawOrder = drawOrder
            };

            // Null or empty names both take this branch, which is always the case for the shorter
            // constructor.
            if (string.IsNullOrEmpty(name))
            {
                this.entity = new Entity();
            }
            else
            {
                this.entity = new Entity(name);
            }

            // Every balloon gets the same tag, whatever its name.
            this.entity.Tag = "GLOVE";

            // The scale behavior is given limits from 0.7 to 1.
            this.entity
                .AddComponent(this.Transform2D)
                .AddComponent(new SpriteAtlasEnum(gloveAtlas))
                .AddComponent(new SpriteAtlasRenderer(layerType))
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.5f)))
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new DummyRenderer2D())
                .AddComponent(new ScaleEffectBehavior(TimeSpan.FromSeconds(0.5f)) { MaxScale = Vector2.One, MinScale = new Vector2(0.7f) })
                .AddComponent(new RitchTextComponent(updatableTextBlock))
                .AddComponent(new AnimatedWritingBehavior(tbData))
                .AddChild(updatableTextBlock.Entity);
        }
    }
}
