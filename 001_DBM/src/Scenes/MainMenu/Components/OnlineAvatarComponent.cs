/*
 * Wraps one avatar card: an entity with the avatar sprite, a rectangle collider for hit tests and
 * a scale effect, plus a child background sprite whose texture marks selection. The constructor
 * sets the initial scale and background from isSelected without animating. After that, the
 * IsSelected setter runs ScaleInAndSelect or ScaleOutAndUnSelect, each of which chains the
 * background swap with the scale effect.
 */
using DBM.Common.Layers;
using static DBM.Resources.Atlas;
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;

namespace DBM.Scenes.MainMenu.Components
{
    public class OnlineAvatarComponent : BaseDecorator
    {
        public SpriteAtlasEnum BackgroundEnum;
        public ScaleEffectBehavior ScaleEffectBehavior;
        public RectangleCollider2D RectangleCollider2D;

        private bool isSelected;
        /// <summary>
        /// Animations run only on a real change of state, so assigning the current value again does
        /// nothing visible; the field is updated after the task has been started.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                if (value)
                {
                    // The select animation is skipped if the background component was not found.
                    if (!this.isSelected && this.BackgroundEnum != null)
                    {
                        this.ScaleInAndSelect().Run();
                    }
                }
                else
                {
                    if (this.isSelected)
                    {
                        this.ScaleOutAndUnSelect().Run();
                    }
                }
                this.isSelected = value;
            }
        }
        public AVATAR AvatarEnum { get; private set; }

        public OnlineAvatarComponent(AVATAR avatarEnum, Vector2 localPosition, Vector2 minScale, Vector2 maxScale, bool isSelected)
        {
            this.isSelected = isSelected;
            this.AvatarEnum = avatarEnum;

            var easingFunction = new CubicEase()
            {
                EasingMode = EasingMode.EaseInOut
            };

            // Scale animations last 0.3 s, with cubic ease-in-out between the given min and max
            // scale; AvatarScrollComponent passes 0.7 and 0.9.
            this.ScaleEffectBehavior = new ScaleEffectBehavior(TimeSpan.FromSeconds(0.3f))
            {
                MinScale = minScale,
                MaxScale = maxScale,
                EasingFunction = easingFunction
            };

            this.RectangleCollider2D = new RectangleCollider2D();

            // A selected card starts at maxScale and any other at minScale, the end points the
            // scale effect animates between.
            this.entity = new Entity()
                .AddComponent(new Transform2D()
                {
                    LocalPosition=localPosition,
                    Origin = Vector2.Center,
                    Scale= this.isSelected? maxScale:minScale,
                    LocalDrawOrder = -1f,
                })
                .AddComponent(new SpriteAtlasEnum(avatarEnum))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointWrap))
                .AddComponent(this.RectangleCollider2D)
                .AddComponent(this.ScaleEffectBehavior);

            // When isSelected is true the background uses the selected texture from the start.
            Entity backGround = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    LocalDrawOrder = 0.1f
                })
                .AddComponent(new SpriteAtlasEnum(this.isSelected?AVATAR_GUI.avatar_bg_selected:AVATAR_GUI.avatar_bg))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointWrap));
            this.BackgroundEnum = backGround.FindComponent<SpriteAtlasEnum>();
            this.entity.AddChild(backGround);
        }

        public ITask ScaleInAndSelect()
        {
            // Selecting swaps to the selected background first and then scales up. The action task
            // is bound to the entity's scene, so the card must already be in a scene when this
            // runs.
            return TaskFactory.ContinueWith(
                TaskFactory.CreateActionTask(
                        this.entity.Scene,
                        () =>
                        {
                            this.BackgroundEnum.TextureValue = AVATAR_GUI.avatar_bg_selected;
                        }),
                this.ScaleEffectBehavior.CreateScaleInTask());
        }

        public ITask ScaleOutAndUnSelect()
        {
            // Deselecting reverses the order: it scales down first, then restores the plain
            // background.
            return TaskFactory.ContinueWith(
                this.ScaleEffectBehavior.CreateScaleOutTask(),
                () =>
                {
                    this.BackgroundEnum.TextureValue = AVATAR_GUI.avatar_bg;
                });
        }
    }
}
