/*
 * Raises TouchOutDetected when a touch is released whose last seen position lay outside the
 * owner's collider and every collider added with AddCollider. Update tracks the touch while it is
 * held and fires on the first frame with no touch, optionally deactivating the behavior first.
 */
using System;

namespace DBM.Scenes.GamePlay.Components
{
    using System.Collections.Generic;

    using DBM.Common;

    using WaveEngine.Common.Math;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Physics2D;
    using WaveEngine.Framework.Services;

    public class TouchOutBehavior : Behavior
    {
        [RequiredComponent]
        private RectangleCollider2D rectangleCollider;

        private List<RectangleCollider2D> externalColliders;
        /// <summary>
        /// True while the most recent touch position lies outside all colliders.
        /// </summary>
        private bool lastPositionContainsColliders;
        private Vector2 lastPosition;

        public bool DeactivateOnTouch;

        public event EventHandler TouchOutDetected;

        public TouchOutBehavior()
        {
            this.externalColliders = new List<RectangleCollider2D>();
        }

        /// <summary>
        /// Null colliders and ones already added are ignored; returning this lets calls be chained.
        /// </summary>
        public TouchOutBehavior AddCollider(RectangleCollider2D collider)
        {
            if (collider != null && !this.externalColliders.Contains(collider))
            {
                this.externalColliders.Add(collider);
            }

            return this;
        }

        /// <summary>
        /// Replaces the list with a new empty one instead of clearing it.
        /// </summary>
        public TouchOutBehavior ResetColliders()
        {
            this.externalColliders = new List<RectangleCollider2D>();
            return this;
        }

        protected override void Update(TimeSpan gameTime)
        {
            if (WaveServices.Input.TouchPanelState.Count > 0)
            {
                this.lastPosition = WaveServices.Input.TouchPanelState[0].Position;
                // The converted position is stored, so the event reports the same position the
                // colliders were tested against.
                WaveServices.ViewportManager.RecoverPosition(ref this.lastPosition);

                var touchIsInsideColliders = this.CheckAllColliders(this.lastPosition);
                // The flag is overwritten on every frame with a touch, so only the position on the
                // last frame before release counts: dragging from outside back inside raises
                // nothing.
                if (!touchIsInsideColliders)
                {
                    this.lastPositionContainsColliders = true;
                }
                else
                {
                    this.lastPositionContainsColliders = false;
                }
            }
            else
            {
                if (this.lastPositionContainsColliders)
                {
                    // Clearing the flag first means one release raises the event only once.
                    this.lastPositionContainsColliders = false;
                    if (this.DeactivateOnTouch)
                    {
                        this.IsActive = false;
                    }

                    if (this.TouchOutDetected != null)
                    {
                        // The sender is the boxed last touch position, not this behavior.
                        this.TouchOutDetected(this.lastPosition, EventArgs.Empty);
                    }
                }
            }
        }

        private bool CheckAllColliders(Vector2 touchPosition)
        {
            // The owner's collider is checked first; the extra colliders are scanned only when it
            // misses, stopping at the first hit.
            var containsTouch = this.rectangleCollider.Contain(touchPosition);
            if (!containsTouch)
            {
                foreach (var externalCoolider in this.externalColliders)
                {
                    if (externalCoolider.Contain(touchPosition))
                    {
                        containsTouch = true;
                        break;
                    }
                }
            }

            return containsTouch;
        }

        protected override void Initialize()
        {
            base.Initialize();
        }
    }
}
