/*
 * Builds the hand entity: a 0-wide, 450-tall area at the given position whose components hover,
 * manage, lay out and extract cards, plus a JumpBehavior exposed as HandVisibilityBehavior. Each
 * component is created in the constructor, stored in a property with a private setter and added to
 * the same Entity, so callers reach it directly instead of through FindComponent.
 */
namespace DBM.Scenes.GamePlay.Entities
{
    using System.Runtime.Serialization;
    using DBM.Scenes.GamePlay.Components;
    using WaveEngine.Common;
    using WaveEngine.Common.Math;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Physics2D;
    using WaveEngine.Framework.Services;
    using WaveEngine.Framework.UI;

    [DataContract]
    public class HandEntity:BaseDecorator
    {
        /// <summary>
        /// All these properties are assigned only in the constructor, so the instances they expose
        /// are the very ones added to the Entity.
        /// </summary>
        [RequiredComponent]
        public Transform2D Transform2D { get; private set; }

        [RequiredComponent]
        public RectangleCollider2D RectangleCollider2D { get; private set; }

        [RequiredComponent]
        public CardHoverBehavior CardHoverBehavior { get; private set; }

        [RequiredComponent]
        public BossCardManagerComponent CardManagerComponent { get; private set; }

        [RequiredComponent]
        public CardPositionComponent CardPositionBehavior { get; private set; }

        [RequiredComponent]
        public CardExtractBehavior CardExtractBehavior { get; private set; }

        [RequiredComponent]
        public JumpBehavior HandVisibilityBehavior { get; private set; }

        public HandEntity(Vector2 position)
        {
            this.Transform2D = new Transform2D();

            this.Transform2D.Position = position;
            this.Transform2D.Rectangle = new RectangleF(0,0,0,450);
            this.Transform2D.Origin = Vector2.Center;

            this.RectangleCollider2D = new RectangleCollider2D();
            this.RectangleCollider2D.UpdateOrder = 0.9f;

            this.CardPositionBehavior = new CardPositionComponent();
            this.CardPositionBehavior.RelativeWidth = 0.7f;
            // 5 degrees becomes about 0.087 radians, the rotation limit handed to the card layout.
            this.CardPositionBehavior.RotationMax = MathHelper.ToRadians(5);
            this.CardPositionBehavior.NoGapsBetweenCards = true; //Hand is pytamid shaped, removing the gaps the card positioning is more variable
            // The selected draw order is 0.001 below the normal one, the same relation the
            // carousel uses (0 and -0.001).
            this.CardPositionBehavior.NormalDrawOrder = 0.005f;
            this.CardPositionBehavior.SelectedDrawOrder = 0.004f;
            // A selected card moves -180 in Y and scales from 0.5 to 1.2, which is 2.4 times its
            // resting size.
            this.CardPositionBehavior.SelectedYOffset = -180;
            this.CardPositionBehavior.ArcHeight = -30;
            this.CardPositionBehavior.NormalScale = new Vector2(0.5f);
            this.CardPositionBehavior.SelectedScale = new Vector2(1.2f);

            this.CardManagerComponent = new BossCardManagerComponent();

            this.CardHoverBehavior = new CardHoverBehavior();
            this.CardExtractBehavior = new CardExtractBehavior();
            this.HandVisibilityBehavior = new JumpBehavior();


            // DummyRenderer2D is added last, after the behaviours that the properties expose.
            this.entity = new Entity("HandEntity")
                .AddComponent(this.Transform2D)
                .AddComponent(this.RectangleCollider2D)
                .AddComponent(this.CardHoverBehavior)
                .AddComponent(this.CardManagerComponent)
                .AddComponent(this.CardPositionBehavior)
                .AddComponent(this.CardExtractBehavior)
                .AddComponent(this.HandVisibilityBehavior)
                .AddComponent(new DummyRenderer2D());
        }
    }
}
