/*
 * Builds a touchable speech bubble aligned to the right edge of the side panel, choosing its
 * sprite, pulse sprite and origin by bubble type. The entity starts at opacity 0; CreateShowTask
 * builds a task that fades it in and afterwards sets its touch gestures active and, if a pulse was
 * added, plays the pulse. Component properties search the entity on each access rather than
 * caching.
 */
namespace DBM.Scenes.GamePlay.Entities
{
    using System;
    using DBM.Common.Components;
    using DBM.Common.Layers;
    using static DBM.Resources.Atlas;
    using DBM.Scenes.GamePlay.Components;
    using WaveEngine.Common.Math;
    using WaveEngine.Components.Gestures;
    using WaveEngine.Components.Graphics2D;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Extensions.Components;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Physics2D;
    using WaveEngine.Framework.UI;

    public class BubbleEntity : BaseDecorator
    {
        /// <summary>
        /// Only PlaySpell and PlayRoomAbility change the look; Invalid, PlayItem and IsPlaying all
        /// keep the default sprites.
        /// </summary>
        public enum BubbleTypes
        {
            Invalid,
            PlaySpell,
            PlayRoomAbility,
            PlayItem,
            IsPlaying
        }

        public BubbleTypes BubbleType { get; private set; }

        public Transform2D Transform2D
        {
            get { return this.entity.FindComponent<Transform2D>(true); }
        }

        public TouchGestures TouchGestures
        {
            get { return this.entity.FindComponent<TouchGestures>(true); }
        }

        public FadeBehavior FadeBehavior
        {
            get { return this.entity.FindComponent<FadeBehavior>(true); }
        }

        public PulseBehavior Pulse
        {
            // Null when the bubble was built with addPulse false, which CreateShowTask checks for.
            get { return this.entity.FindComponent<PulseBehavior>(true); }
        }

        public BubbleEntity(string name, BubbleTypes bubbleType, bool addPulse)
        {
            this.BubbleType = bubbleType;

            // Defaults used by every type the switch below does not match.
            var bubbleImage = InGameGUI.is_playing_bubble;
            var bubblePulse = InGameGUI.is_playing_bubble_effect;
            // Origin is given as fractions of the sprite size, placing the anchor near the right
            // side of the sprite.
            var origin = new Vector2(0.96f, 0.66f);

            switch (this.BubbleType)
            {
                case BubbleTypes.PlaySpell:
                case BubbleTypes.PlayRoomAbility:
                    bubbleImage = InGameGUI.action_bubble;
                    bubblePulse = InGameGUI.action_bubble_effect;
                    origin = new Vector2(0.97f, 0.77f);
                    break;
            }

            this.entity = new Entity(name)
                   .AddComponent(new Transform2D { Opacity = 0f, Origin = origin })
                   .AddComponent(new SpriteAtlasEnum(bubbleImage))
                   .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer))
                   .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.5f)))
                   .AddComponent(new RectangleCollider2D())
                   .AddComponent(new TouchGestures());

            // Right alignment with a 223 right margin sets the horizontal placement from the edge
            // rather than from a fixed X.
            this.entity.AddComponent(new EdgeAlignmentComponent
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0f, 0f, 223, 0f),
            });

            if (addPulse)
            {
                this.entity.AddComponent(new PulseBehavior(bubblePulse, 4));
            }

            this.entity.Tag = "BUBBLE";
        }

        public ITask CreateShowTask()
        {
            // Only builds the task; nothing fades or activates until the caller runs it, and the
            // continuation runs after the fade-in finishes.
            return TaskFactory
                .ContinueWith(this.FadeBehavior.CreateFadeInTask(), () =>
                {
                    this.TouchGestures.IsActive = true;
                    if (this.Pulse != null)
                    {
                        this.Pulse.PlayTask().Run();
                    }
                });
        }
    }
}
