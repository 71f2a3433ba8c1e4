/*
 * Tilts a card while it is dragged and swaps which face and child layers show as it turns. After a
 * touch press, the card eases toward the touch point until it is within 0.1 units of it. Each
 * frame, unless the flip behavior is active, the position change since the last frame sets a yaw
 * angle clamped to ±π/8, offset by π when the card is face down. UpdateChildDrawOrders then reads
 * the world Y rotation. When that rotation crosses the ±π/2 boundary, it negates the draw order of
 * the "CardGlow" and "Particles" children and toggles the material's top texture.
 */
namespace DBM.Common.Components
{
    using System;
    using DBM.Common.Entities;
    using WaveEngine.Common.Math;
    using WaveEngine.Components.Graphics2D;
    using WaveEngine.Components.Gestures;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;

    public class CardRotationBehavior : Behavior
    {
        [RequiredComponent(false)]
        private Transform3D transform3D;

        [RequiredComponent]
        private TouchGestures touchGestures;

        [RequiredComponent]
        private FlipCardBehavior flipCardBehavior;

        /// <summary>
        /// Both axes are limited to π/8 radians, about 0.39, either way.
        /// </summary>
        private readonly Vector2 rotationMaxLimit = new Vector2(MathHelper.PiOver4 / 2);
        private readonly Vector2 rotationMinLimit = -new Vector2(MathHelper.PiOver4 / 2);

        private CardMaterial cardMaterial;
        private Vector3 lastPosition;
        private Vector2 desiredRotation;

        private bool movingCenterToTouch = false;
        private bool childDrawOrderInverted = false;

        public CardRotationBehavior()
        {
            this.UpdateOrder = 1;
        }

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();

            var material2D = this.Owner.FindComponent<Material2D>();
            // The material has to be a CardMaterial for UpdateChildDrawOrders to set UseTopTexture
            // on it.
            this.cardMaterial = material2D?.Material as CardMaterial;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Seeding lastPosition with the current position makes the first frame's position
            // delta zero rather than a jump from the origin.
            this.lastPosition = this.transform3D.Position;

            this.UpdateChildDrawOrders();

            // The guard subscribes the press and release handlers only on the first Initialize, so
            // running Initialize again does not add them twice.
            if (!this.isInitialized)
            {
                this.touchGestures.TouchPressed += (s, e) => this.movingCenterToTouch = true;
                this.touchGestures.TouchReleased += (s, e) => this.movingCenterToTouch = false;
            }
        }

        protected override void Update(TimeSpan gameTime)
        {
            if (this.touchGestures.IsActive && this.touchGestures.EnabledGestures.HasFlag(SupportedGesture.Translation))
            {
                this.UpdateCardDragEffect(gameTime);
            }

            this.UpdateChildDrawOrders();
        }

        private void UpdateCardDragEffect(TimeSpan gameTime)
        {
            // At 60 frames per second this is 0.3, so the card closes 30% of the remaining gap to
            // the touch point each frame.
            float speed = 18 * (float)gameTime.TotalSeconds;

            if (this.movingCenterToTouch)
            {
                // Posicitionate the Card in the touch position
                var gesture = this.touchGestures.ReadGesture();
                Vector3 touchPosition = gesture.Position.ToVector3(this.transform3D.Position.Z);
                this.transform3D.Position = Vector3.Lerp(this.transform3D.Position, touchPosition, speed);
                // A squared distance of 0.01 means the card is within 0.1 units of the touch
                // point.
                if ((touchPosition - this.transform3D.Position).LengthSquared() < 0.01f)
                {
                    // stop to drag card, means the position is already on the touch position
                    this.movingCenterToTouch = false;   
                }
            }

            if (!this.flipCardBehavior.IsActive)
            {
                // Rotate the card depending on the card's velocity
                Vector3 deltaPosition = this.lastPosition - this.transform3D.Position;

                this.desiredRotation.X = -deltaPosition.Y * 0.0005f;
                // Horizontal movement drives the yaw. For example, a move of 20 units to the left
                // gives deltaPosition.X = 20 and a yaw of 0.1 rad, which is inside the π/8 clamp.
                this.desiredRotation.Y = deltaPosition.X * 0.005f;

                this.desiredRotation = Vector2.Clamp(this.desiredRotation, this.rotationMinLimit, this.rotationMaxLimit);

                // The card has to turn out or turn in?
                if (!this.flipCardBehavior.IsFaceUp)
                {
                    // π is added after the clamp, so a face-down card keeps the same tilt but
                    // shows its back.
                    this.desiredRotation.Y += MathHelper.Pi;
                }

                var localRot = this.transform3D.LocalRotation;
                localRot.Y = this.desiredRotation.Y;
                this.transform3D.LocalRotation = localRot;

                this.lastPosition = this.transform3D.Position;
            }
        }

        private void UpdateChildDrawOrders()
        {
            var radians = this.transform3D.Rotation.Y;
            // The front counts as visible while the world yaw lies within [-π/2, π/2].
            var visibleCard = radians >= -MathHelper.PiOver2 && radians <= MathHelper.PiOver2;

            // This acts only when the visibility differs from the stored state, so each crossing
            // negates the child draw orders once and the next crossing restores them.
            if (this.childDrawOrderInverted && visibleCard || !this.childDrawOrderInverted && !visibleCard)
            {
                this.childDrawOrderInverted = !this.childDrawOrderInverted;

                // Invert card childs draworder
                foreach (var child in this.Owner.ChildEntities)
                {
                    var childTransform = child.FindComponent<Transform2D>();
                    if (child.Name == "CardGlow" ||
                        child.Name == "Particles")
                    {
                        childTransform.LocalDrawOrder *= -1;
                    }
                }

                this.cardMaterial.UseTopTexture = !this.childDrawOrderInverted;
            }
        }
    }
}
