/*
 * Emulates touch gestures with the right mouse button over the entity's rectangle collider,
 * polling the mouse on each update. A press that starts inside the collider raises TouchPressed
 * and begins tracking in lasPosition. While the button is held, each step larger than 0.5 units
 * raises TouchMoved and marks the gesture as moved. On release TouchReleased fires, followed by
 * TouchTap only if nothing moved. Tracking state resets whenever the button is up or the press is
 * outside the collider.
 */
using System;

using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;


namespace DBM.Scenes.GamePlay.Components
{
    /// <summary>
    /// A component that fires events when a mouse click occurs.
    /// </summary>
    public class AlternativeTouchBehavior : Behavior
    {
        #region Properties
     
        [RequiredComponent]
        private RectangleCollider2D rectangleCollider;
        #endregion

        #region Events

        /// <summary>
        /// Occurs when a mousedown/mouseup on the same spot
        /// </summary>
        public event EventHandler<GestureEventArgs> TouchTap;

        /// <summary>
        /// Occurs when a mouse down
        /// </summary>
        public event EventHandler<GestureEventArgs> TouchPressed;

        /// <summary>
        /// Occurs when a mouse up
        /// </summary>
        public event EventHandler<GestureEventArgs> TouchReleased;

        /// <summary>
        /// Occurs when a mouse drag
        /// </summary>
        public event EventHandler<GestureEventArgs> TouchMoved;
        #endregion

        /// <summary>
        /// Set once any single update step during the current press moves more than 0.5 units; it
        /// blocks TouchTap on release.
        /// </summary>
        private bool isMoved;
        /// <summary>
        /// Position from the previous update while a tracked press is held; null means no press is
        /// being tracked.
        /// </summary>
        private Vector2? lasPosition;

        /// <summary>
        /// Update the behavior
        /// </summary>
        /// <param name="gameTime">Game gameTime</param>
        protected override void Update(TimeSpan gameTime)
        {
            // With no mouse connected nothing runs, and the tracking state is left as it was.
            if (WaveServices.Input.MouseState.IsConnected)
            {
                var proccesedPosition = WaveServices.Input.MouseState.Position;
                // The raw mouse position is passed through the viewport manager before any hit
                // test or delta is computed.
                WaveServices.ViewportManager.RecoverPosition(ref proccesedPosition);
                if (WaveServices.Input.MouseState.RightButton == WaveEngine.Common.Input.ButtonState.Pressed)
                {
                    if (lasPosition!=null)
                    {
                        var evt = new GestureEventArgs(new GestureSample
                        {
                            Position = proccesedPosition,
                            DeltaTranslation = proccesedPosition - lasPosition.Value
                        });
                        var dist = 0f;
                        var previousPosition = lasPosition.Value;
                        // The 0.5 threshold is checked per update step, not against the press
                        // point: five steps of 0.3 each cover 1.5 units yet never set isMoved, so
                        // the release still raises TouchTap.
                        Vector2.Distance(ref previousPosition, ref proccesedPosition, out dist);
                        if (this.TouchMoved != null && dist > 0.5f)
                        {
                            this.TouchMoved(this, evt);
                        }
                        isMoved = isMoved || dist > 0.5f;
                        lasPosition = proccesedPosition;
                        // Returning here skips the reset at the end, so tracking survives to the
                        // next update.
                        return;
                    }
                    else if (this.rectangleCollider.Contain(proccesedPosition))
                    {
                        // A new press counts only inside the collider; a press elsewhere falls
                        // through to the reset below and raises nothing.
                        var evt = new GestureEventArgs(new GestureSample
                        {
                            Position = proccesedPosition
                        });
                        if (this.TouchPressed != null)
                        {
                            this.TouchPressed(this, evt);
                        }
                        lasPosition = proccesedPosition;
                        return; 
                    }                   
                }
                else
                {
                    if(lasPosition!=null)
                    {
                        var evt = new GestureEventArgs(new GestureSample
                        {
                            Position = proccesedPosition
                        });
                        if (this.TouchReleased != null)
                        {
                            this.TouchReleased(this, evt);
                        }
                        // TouchTap follows TouchReleased with the same event args, and only for a
                        // press that never went past the movement threshold.
                        if (isMoved==false && this.TouchTap != null)
                        {                           
                           this.TouchTap(this, evt);
                        }
                    }                   
                }
                lasPosition = null;
                isMoved = false;
            }
        }
    }
}
