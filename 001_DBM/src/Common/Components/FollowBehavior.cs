using System;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace DBM.Common.Components
{
    /// <summary>
    /// Class FollowBehavior. This attacth the entity to an other entity
    /// </summary>
    public class FollowBehavior : Behavior
    {
        [RequiredComponent]
        private Transform2D transform2D;

        private Transform2D entityToFollowTransform;
        private Entity entityToFollow;

        /// <summary>
        /// Gets or sets the entity to follow.
        /// </summary>
        /// <value>The entity to follow.</value>
        public Entity EntityToFollow
        {
            get
            {
                return this.entityToFollow;
            }

            set
            {
                this.entityToFollow = value;
                // The value must be non-null. A disposed entity is stored, but the behavior is not
                // activated for it.
                this.UpdateFollowEntity();
            }
        }

        /// <summary>
        /// Gets or sets the off set to apply.
        /// </summary>
        /// <value>The off set.</value>
        public Vector2 OffSet { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [copy opacity].
        /// </summary>
        /// <value><c>true</c> if [copy opacity]; otherwise, <c>false</c>.</value>
        public bool CopyOpacity { get; set; }


        /// <summary>
        /// Updates the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        protected override void Update(TimeSpan gameTime)
        {
            if (this.entityToFollow != null && !this.entityToFollow.IsDisposed)
            {
                // OffSet is in the followed entity's local space, so it turns and scales with that
                // entity.
                Vector2 newPos = Vector2.Transform(this.OffSet, this.entityToFollowTransform.WorldTransform);
                this.transform2D.Position = newPos;

                if (this.CopyOpacity)
                {
                    this.transform2D.Opacity = this.entityToFollowTransform.Opacity;
                }
            }
            else
            {
                // When the target is gone, the reference is dropped and updates stop. Assigning
                // EntityToFollow again resumes following.
                this.entityToFollow = null;
                this.IsActive = false;
            }
        }

        private void UpdateFollowEntity()
        {
            if (!this.entityToFollow.IsDisposed)
            {
                this.entityToFollowTransform = this.entityToFollow.FindComponent<Transform2D>(true);
                this.IsActive = true;
            }
        }
    }
}
