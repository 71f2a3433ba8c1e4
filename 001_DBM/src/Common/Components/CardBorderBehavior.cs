/*
 * Drives a card's border sprite from a BorderStyles value. The base behavior applies the style
 * once at initialization and again on each later change: the subclass picks the sprite and reports
 * whether the style is shown, and the border then fades in or out to match. CardBorderBehavior
 * knows four styles and turns the parent's particles on only for YellowGlow. Each frame it also
 * checks the parent's X scale, and when that crosses 0.5 it re-applies the style using "_scaled"
 * sprites enlarged 2.7 times. It needs a parent with a Transform2D and a "Particles" child.
 */
using System;
using WaveEngine.Framework;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Common.Math;
using WaveEngine.Common.Graphics;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.Graphics;
using static DBM.Resources.Atlas;
using WaveEngine.Components.Particles;

namespace DBM.Common.Components
{
    public abstract class BaseBorderBehavior : Behavior
    {
        [RequiredComponent]
        protected Transform2D transform2D;

        [RequiredComponent]
        protected FadeBehavior fadeBehavior;

        [RequiredComponent]
        protected SpriteAtlasEnum spriteAtlas;

        protected BorderStyles borderStyle;

        /// <summary>
        /// Gets or sets the type of the border style.
        /// </summary>
        /// <value>The type of the border style.</value>
        public BorderStyles BorderStyle
        {
            get
            {
                return this.borderStyle;
            }

            set
            {
                if (this.borderStyle != value)
                {
                    this.borderStyle = value;
                    if (this.isInitialized)
                    {
                        this.UpdateBorderStyle();
                    }
                }
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            // The first style is applied at initialization; after that only the BorderStyle setter
            // and subclasses trigger it.
            if(!this.isInitialized)
            {
                this.UpdateBorderStyle();
            }
        }

        /// <summary>
        /// Empty so subclasses can call base.Update without side effects.
        /// </summary>
        protected override void Update(TimeSpan gameTime)
        {
            
        }

        protected void UpdateBorderStyle()
        {
            // True from the subclass means the style has a sprite and the border fades in; false
            // fades it out.
            bool visibility = this.InternalUpdateBorderStyle();
            this.SetFadeMode(visibility);
        }

        private void SetFadeMode(bool desiredVisibility)
        {
            if(desiredVisibility)
            {
                this.fadeBehavior.CreateFadeInTask().Run();
            }
            else
            {
                this.fadeBehavior.CreateFadeOutTask().Run();
            }
        }

        protected abstract bool InternalUpdateBorderStyle();
    }

    public class CardBorderBehavior : BaseBorderBehavior
    {
        const float PARENT_SCALE_THRESHOLD = 0.5f;

        Transform2D parentTransform2D;
        ParticleSystem2D parentParticles;

        bool scaledMode;

        public bool IsForceScaled
        {
            get;
            set;
        }

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();

            this.parentTransform2D = this.Owner.Parent.FindComponent<Transform2D>();
            this.parentParticles = this.Owner.Parent.FindChild("Particles").FindComponent<ParticleSystem2D>();
        }

        protected override void Update(TimeSpan gameTime)
        {
            base.Update(gameTime);

            // Scaled mode is on when the parent's X scale is at most 0.5; for example 0.4 gives
            // true and 1.0 gives false. The style is re-applied only on a transition, so fades are
            // not restarted every frame.
            bool scaleOption = this.parentTransform2D.LocalXScale <= PARENT_SCALE_THRESHOLD;
            if(this.scaledMode != scaleOption)
            {
                this.scaledMode = scaleOption;
                this.UpdateBorderStyle();
            }
        }

        protected override bool InternalUpdateBorderStyle()
        {
            bool ret = true;
            // Particles are reset off first so that leaving YellowGlow stops them; only YellowGlow
            // turns them back on.
            this.parentParticles.Emit = false;

            switch (this.borderStyle)
            {
                case BorderStyles.Yellow:
                    this.spriteAtlas.TextureValue = InGameGUI.card_border_yellow;
                    break;
                case BorderStyles.YellowGlow:
                    this.spriteAtlas.TextureValue = InGameGUI.card_border_yellow_glow;
                    this.parentParticles.Emit = true;
                    break;
                case BorderStyles.Red:
                    this.spriteAtlas.TextureValue = InGameGUI.card_border_red;
                    break;
                case BorderStyles.GreenGlow:
                    this.spriteAtlas.TextureValue = InGameGUI.card_border_green_glow;
                    break;
                default:
                    // Any other style hides the border and leaves the current sprite in place.
                    ret = false;
                    break;
            }

            if(ret)
            {
                // We have to ajust its size sometimes here
                if(this.scaledMode || this.IsForceScaled)
                {
                    // Switches to the scaled variant of the sprite just chosen by appending
                    // "_scaled" to its name.
                    this.spriteAtlas.TextureName += "_scaled";
                    
                    // Forced scaling uses the scaled sprite but leaves LocalScale alone. Automatic
                    // scaled mode sets 2.7, so a parent at 0.4 draws the border at about 1.08
                    // overall.
                    if(!this.IsForceScaled)
                    {
                        this.transform2D.LocalScale = new Vector2(2.7f);
                    }
                }
                else if(!this.IsForceScaled)
                {
                    this.transform2D.LocalScale = Vector2.One;
                }
            }

            return ret;
        }
    }
}
