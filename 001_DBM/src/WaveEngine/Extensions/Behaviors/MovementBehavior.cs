/*
 * Each kind of change has its own tween, all advanced in Update, so a move, a scale and a rotation
 * can run together on one entity. Every task factory follows the same pattern: its setup callback
 * reads the starting value from the owner's Transform2D, then returns a setter that interpolates
 * linearly from that start to the target by t. The Transform2D is looked up once and cached.
 */
using System;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Extensions.Behaviors
{
    /// <summary>
    /// Moves, scales and rotates its entity over game time: each task takes its Transform2D value
    /// (local when asked, else global) from where it is when the task starts to the given one.
    /// Position, X, Y, scale and rotation animate independently.
    /// </summary>
    public class MovementBehavior : Behavior
    {
        /// <summary>
        /// Position, X and Y have separate tweens, so an X task and a Y task can overlap; a full
        /// position task also changes both coordinates.
        /// </summary>
        private readonly Tween position = new Tween();
        private readonly Tween x = new Tween();
        private readonly Tween y = new Tween();
        private readonly Tween scale = new Tween();
        private readonly Tween rotation = new Tween();
        private Transform2D transform2D;

        private Transform2D Transform
        {
            // Found on first use and cached for every later task.
            get { return this.transform2D ?? (this.transform2D = this.Owner.FindComponent<Transform2D>()); }
        }

        public ITask CreateMovementTask(Vector2 destination, TimeSpan time, bool local = false, IEasingFunction easingFunction = null)
        {
            return this.position.CreateTask(this, "Movement", time, easingFunction, () =>
            {
                Transform2D transform = this.Transform;
                // The start is read when the setup callback runs, so a task chained after another
                // starts where that one left the entity: from (100, 200) to (300, 200), t = 0.25
                // gives (150, 200).
                Vector2 from = local ? transform.LocalPosition : transform.Position;
                return t =>
                {
                    Vector2 value = from + ((destination - from) * t);
                    // The local flag picks LocalPosition or Position for both reading and writing,
                    // so the start and the target are always in the same space.
                    if (local)
                    {
                        transform.LocalPosition = value;
                    }
                    else
                    {
                        transform.Position = value;
                    }
                };
            });
        }

        public ITask CreateXMovementTask(float destinationX, TimeSpan time, bool local = false, IEasingFunction backEvaluator = null)
        {
            // backEvaluator is passed as the easing function, in the same way easingFunction is in
            // the other tasks.
            return this.x.CreateTask(this, "XMovement", time, backEvaluator, () =>
            {
                Transform2D transform = this.Transform;
                float from = local ? transform.LocalX : transform.X;
                return t =>
                {
                    // Only X changes; Y is left to whatever else moves it.
                    float value = from + ((destinationX - from) * t);
                    if (local)
                    {
                        transform.LocalX = value;
                    }
                    else
                    {
                        transform.X = value;
                    }
                };
            });
        }

        public ITask CreateYMovementTask(float destinationY, TimeSpan time, bool local = false, IEasingFunction easingFunction = null)
        {
            return this.y.CreateTask(this, "YMovement", time, easingFunction, () =>
            {
                Transform2D transform = this.Transform;
                float from = local ? transform.LocalY : transform.Y;
                return t =>
                {
                    float value = from + ((destinationY - from) * t);
                    if (local)
                    {
                        transform.LocalY = value;
                    }
                    else
                    {
                        transform.Y = value;
                    }
                };
            });
        }

        public ITask CreateScaleMovementTask(float destinationScale, TimeSpan time, IEasingFunction easingFunction = null)
        {
            // Without the local flag, the scale task works on LocalScale.
            return this.CreateScaleMovementTask(destinationScale, time, true, easingFunction);
        }

        public ITask CreateScaleMovementTask(float destinationScale, TimeSpan time, bool local, IEasingFunction easingFunction = null)
        {
            return this.scale.CreateTask(this, "ScaleMovement", time, easingFunction, () =>
            {
                Transform2D transform = this.Transform;
                Vector2 from = local ? transform.LocalScale : transform.Scale;
                // The target scale is uniform, so both axes end at destinationScale even if they
                // start different: going from (1, 2) to 3 passes (2, 2.5) at t = 0.5.
                Vector2 to = new Vector2(destinationScale);
                return t =>
                {
                    Vector2 value = from + ((to - from) * t);
                    if (local)
                    {
                        transform.LocalScale = value;
                    }
                    else
                    {
                        transform.Scale = value;
                    }
                };
            });
        }

        public ITask CreateRotationMovementTask(float destinationRotation, TimeSpan time, IEasingFunction easingFunction = null)
        {
            return this.rotation.CreateTask(this, "RotationMovement", time, easingFunction, () =>
            {
                Transform2D transform = this.Transform;
                // Rotation is always local and interpolated directly, so going from 0 to 6.28
                // passes through every value in between rather than taking the shortest way.
                float from = transform.LocalRotation;
                return t => transform.LocalRotation = from + ((destinationRotation - from) * t);
            });
        }

        protected override void Update(TimeSpan gameTime)
        {
            // Each tween is advanced every frame, whichever tasks exist.
            this.position.Update(gameTime);
            this.x.Update(gameTime);
            this.y.Update(gameTime);
            this.scale.Update(gameTime);
            this.rotation.Update(gameTime);
        }
    }
}
