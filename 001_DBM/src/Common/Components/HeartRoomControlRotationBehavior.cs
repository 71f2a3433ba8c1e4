/*
 * Shows its entity only while the parent's Y rotation lies between -pi/2 and 0 inclusive, checked
 * every frame. Without a parent the behavior switches itself off.
 */
using System;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace DBM.Common.Components
{
    public class HeartRoomControlRotationBehavior : Behavior
    {
        protected Transform3D parentTransform;

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();
            if (Owner.Parent != null)
            {
                this.parentTransform = this.Owner.Parent.FindComponent<Transform3D>(false);
            }
            else
            {
                // Without a parent there is no transform to read, so switching off keeps Update
                // from running.
                this.IsActive = false;
            }
        }

        protected override void Update(TimeSpan gameTime)
        {
            var rotation = parentTransform.Rotation.Y;
            Owner.IsVisible = (-MathHelper.PiOver2 <= rotation && rotation <= 0);
        }
    }
}
