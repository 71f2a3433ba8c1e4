/*
 * Eases a card's transform toward target values set through its To properties. Each setter stores
 * the target, marks that channel for refresh and reactivates the behavior. Update then moves every
 * marked channel part of the remaining way per frame and drops a channel once it is within its
 * tolerance. When no channel is left the behavior deactivates itself, so it does no work until a
 * target is set again. CardPositionComponent drives it through ToLocalPosition, ToRotation and
 * ToScale.
 */
using System;
using WaveEngine.Common;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.GamePlay.Components
{
    public class CardMoveBehavior : Behavior
    {
        #region Field

        [RequiredComponent]
        protected Transform2D transform2D;

        /// <summary>
        /// Lerp fraction per millisecond of frame time.
        /// </summary>
        private readonly float LERP_INC = 0.009f;

        // target position
        private Vector2 toPosition;

        private Vector2 toScale;
        private Vector2 toLocalPosition;

        // target rotation
        private float toRotation;

        private float toOpacity;

        /// <summary>
        /// Each flag stays true while its channel still has a target to reach. Setters raise it,
        /// and UpdateAbsolute, UpdateLocal or CancelPendingMovements clear it.
        /// </summary>
        private bool refreshPosition;
        private bool refreshRotation;
        private bool refreshScale;
        private bool refreshOpacity;
        private bool refreshLocalPosition;

        #endregion Field

        #region Properties

        /// <summary>
        /// Sets the target position of this card
        /// </summary>
        public Vector2 ToPosition
        {
            get
            {
                return this.toPosition;
            }

            set
            {
                this.refreshPosition = true;
                this.IsActive = true;
                this.toPosition = value;
            }
        }

        public Vector2 ToScale
        {
            get
            {
                return this.toScale;
            }

            set
            {
                this.refreshScale = true;
                this.IsActive = true;
                this.toScale = value;
            }
        }

        public float ToRotation
        {
            get
            {
                return this.toRotation;
            }

            set
            {
                this.refreshRotation = true;
                this.IsActive = true;
                this.toRotation = value;
            }
        }

        public float ToOpacity
        {
            get
            {
                return this.toOpacity;
            }

            set
            {
                this.refreshOpacity = true;
                this.IsActive = true;
                // Clamped to the range 0 to 1, so a value of 1.5 becomes 1.
                this.toOpacity = MathHelper.Clamp(value, 0, 1);
            }
        }

        /// <summary>
        /// Sets the target local position of this card
        /// </summary>
        public Vector2 ToLocalPosition
        {
            get
            {
                return this.toLocalPosition;
            }

            set
            {
                this.refreshLocalPosition = true;
                this.IsActive = true;
                this.toLocalPosition = value;
            }
        }

        #endregion Properties

        /// <summary>
        /// Stops every channel where it is, without snapping to the targets. The next Update then
        /// finds nothing to do and deactivates the behavior.
        /// </summary>
        public void CancelPendingMovements()
        {
            this.refreshPosition = false;
            this.refreshRotation = false;
            this.refreshScale = false;
            this.refreshOpacity = false;
            this.refreshLocalPosition = false;
        }

        #region Behavior

        /// <summary>
        /// Performs the behavior processing.
        /// </summary>
        /// <param name="gameTime">Elapsed time since the last call to Update.</param>
        protected override void Update(TimeSpan gameTime)
        {
            // TimeSpan.Milliseconds is the millisecond component of the frame time. A 16 ms frame
            // gives 16 x 0.009 = 0.144, moving 14.4% of the remaining distance, so motion slows as
            // it nears the target. Frames of 112 ms or more clamp to 1 and jump straight to the
            // target.
            float lerpAmount = MathHelper.Clamp(gameTime.Milliseconds * this.LERP_INC, 0f, 1f);

            // do lerp between current position and end position
            var needUpdate = this.UpdateAbsolute(lerpAmount);
            // The non-short-circuiting |= makes UpdateLocal run every frame, even when
            // UpdateAbsolute already reported work.
            needUpdate |= this.UpdateLocal(lerpAmount);

            // if nothing is left to update, stop moveBehavior
            if (!needUpdate)
            {
                this.IsActive = false;
            }
        }

        private bool UpdateAbsolute(float lerpAmount)
        {
            var need = false;

            // translation...
            var currentPosition = this.transform2D.Position;
            // Tolerances differ per channel: 0.1 units for position, 0.001 for rotation, and 0.01
            // for scale and opacity. Once inside the tolerance the flag is cleared, and the value
            // stays slightly short of the exact target.
            if (this.refreshPosition && Vector2.Distance(currentPosition, this.toPosition) > 0.1)
            {
                this.transform2D.Position = Vector2.Lerp(currentPosition, this.toPosition, lerpAmount);
                need = true;
            }
            else
            {
                // Also reached when the flag was already false, which just keeps it false.
                this.refreshPosition = false;
            }

            // rotation...
            var currentRotation = this.transform2D.Rotation;
            if (this.refreshRotation && MathHelper.Distance(currentRotation, this.toRotation) > 0.001)
            {
                this.transform2D.Rotation = MathHelper.Lerp(currentRotation, this.toRotation, lerpAmount);
                need = true;
            }
            else
            {
                this.refreshRotation = false;
            }

            // scale...
            var currentScale = this.transform2D.Scale;
            if (this.refreshScale && Vector2.Distance(currentScale, this.toScale) > 0.01)
            {
                this.transform2D.Scale = Vector2.Lerp(currentScale, this.toScale, lerpAmount);
                need = true;
            }
            else
            {
                this.refreshScale = false;
            }

            // opacity
            var currentOpacity = this.transform2D.Opacity;
            if (this.refreshOpacity && MathHelper.Distance(currentOpacity, this.toOpacity) > 0.01)
            {
                this.transform2D.Opacity = MathHelper.Lerp(currentOpacity, this.toOpacity, lerpAmount);
                need = true;
            }
            else
            {
                this.refreshOpacity = false;
            }

            return need;
        }

        private bool UpdateLocal(float lerpAmount)
        {
            var need = false;
            // translation local...
            var currentPosition = this.transform2D.LocalPosition;
            // Local position uses the same 0.1 tolerance as absolute position.
            if (this.refreshLocalPosition && Vector2.Distance(currentPosition, this.toLocalPosition) > 0.1)
            {
                this.transform2D.LocalPosition = Vector2.Lerp(currentPosition, this.toLocalPosition, lerpAmount);
                need |= true;
            }
            else
            {
                this.refreshLocalPosition = false;
            }

            return need;
        }

        #endregion Behavior
    }
}
