/*
 * Shows a message over a background sprite: the background fades in while the text changes, and
 * both fade out on hide. The constructor prepares the background's transform, sprite and fade.
 * Initialize builds the background entity, with the text block as its child, once. UpdateText and
 * Hide build tasks from these parts, so Initialize must have run first.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using DBM.Common.Entities;
    using System;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Components.Graphics2D;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Common.Graphics;

    using DBM.Common.Layers;
    using DBM.Resources;

    using WaveEngine.Common.Math;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Extensions.Components;
    using WaveEngine.Framework;

    public class TextAndBackgorundComponent : Component
    {
        private UpdatableTextBlock textBox;
        private FadeBehavior fadeBehavior;
        private SpriteAtlasEnum spriteAtlasEnum;
        private Transform2D transform2D;
        private Type layerType;
        /// <summary>
        /// X and Y place the text block, and Width and Height bound its wrapped text.
        /// </summary>
        private RectangleF margin;

        public TextAndBackgorundComponent(Vector2 position, Enum backgroundSprite, Type layerType, RectangleF margin, float drawOrder = 1f, float fadeTime = 0.5f)
        {
            // Starts fully transparent at the given position, centred on its origin.
            this.transform2D = new Transform2D
            {
                Origin = Vector2.Center,
                Opacity = 0f,
                Position = position,
                DrawOrder = drawOrder
            };

            this.spriteAtlasEnum = new SpriteAtlasEnum(backgroundSprite);
            this.margin = margin;
            this.layerType = layerType;

            this.fadeBehavior = new FadeBehavior(TimeSpan.FromSeconds(fadeTime));
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Guarded by isInitialized so the child entities are added only once.
            if (!this.isInitialized)
            {
                Entity entity = new Entity()
                                    .AddComponent(this.transform2D)
                                    .AddComponent(this.spriteAtlasEnum)
                                    .AddComponent(new SpriteAtlasRenderer(this.layerType, AddressMode.LinearClamp))
                                    .AddComponent(fadeBehavior);

                this.Owner.AddChild(entity);

                this.textBox = new UpdatableTextBlock(this.margin.X, this.margin.Y, this.layerType, -0.001f, 1f, false, Fonts.arcadepix)
                {
                    TextBlock =
                    {
                        RichTextEnabled = true,
                        TextAlignment = WaveEngine.Components.UI.TextAlignment.Center,
                        Width = this.margin.Width,
                        Height = this.margin.Height,
                        LineSpacing = 12f,
                        TextWrapping = true
                    }
                };

                entity.AddChild(this.textBox.Entity);
            }
        }

        public ITask UpdateText(string message)
        {
            ITask task = TaskFactory.CreateEmptyTask(this.Owner.Scene);

            // An empty message hides the panel instead of showing text.
            if (message != string.Empty)
            {
                string newName = message;
                task = task.ContinueWith(() =>
                    {
                        Transform2D textEntity = this.textBox.Entity.FindComponent<Transform2D>();
                        // Longer messages wrap onto more lines, so the text moves further up: 40
                        // characters gives -15, 90 gives -35 and 150 gives -55.
                        if (message.Length < 60)
                        {
                            textEntity.LocalY = -15f;
                        }
                        else if (message.Length < 120)
                        {
                            textEntity.LocalY = -35f;
                        }
                        else
                        {
                            textEntity.LocalY = -55f;
                        }
                    }).ContinueWith(this.fadeBehavior.CreateFadeInTask(), this.textBox.CreateUpdateTask(newName, fadeEffect: true)).WaitAll();
            }
            else
            {
                task = task.ContinueWith(this.Hide());
            }

            return task;
        }

        public ITask Hide()
        {
            // Fades the background out first, then clears the text.
            return this.fadeBehavior.CreateFadeOutTask()
                                    .ContinueWith(this.textBox.CreateUpdateTask(string.Empty, true));
        }
    }
}
