/*
 * Sets IsHover each frame to whether the scene's current input position falls inside the owner's
 * rectangle collider. When the scene is not a DBMBaseScene or input is disabled, IsHover keeps its
 * last value instead of being cleared.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using System;

    using DBM.Common;

    using WaveEngine.Framework;
    using WaveEngine.Framework.Physics2D;

    public class IsHoverBehavior : Behavior
    {
        [RequiredComponent]
        private RectangleCollider2D rectangleCollider;

        public bool IsHover;

        protected override void Update(TimeSpan gameTime)
        {
            var currentScene = Owner.Scene as DBMBaseScene;
            if (currentScene != null && currentScene.InputEnable())
            {
                var position = currentScene.GetPosition();

                var containsTouch = this.rectangleCollider.Contain(position);
                this.IsHover = containsTouch;
            }
        }
    }
}
