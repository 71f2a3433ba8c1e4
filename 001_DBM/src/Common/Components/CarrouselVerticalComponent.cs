/*
 * Builds a vertical stacked carousel with six slots. They run from an off-screen top slot (y -700,
 * scale 1.4, opacity 0) through the front slot at y 0 down to a faded bottom slot at y 245.
 * Opacity is interpolated on top of the base position, scale and draw order.
 */
namespace DBM.Common.Components
{
    using System.Collections.Generic;
    using DBM.Common.Entities;
    using WaveEngine.Common.Math;
    using WaveEngine.Components.Graphics2D;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.UI;

    /// <summary>
    /// Carrousel component behavior with Opponent's to show
    /// </summary>
    public class CarrouselVerticalComponent : CarrouselComponent
    {
        const int MARGINW_BTW_CARDS = 190;
        const int MARGINH_BTH_CARDS = 70;

        protected List<float> greyScales;
        protected List<float> opacities;

        /// <summary>
        /// Only each CardEntity's Entity is stored.
        /// </summary>
        public CarrouselVerticalComponent(List<CardEntity> items, int initialIndex = 0)
            : base(initialIndex)
        {
            foreach (var card in items)
            {
                this.itemList.Add(card.Entity);
            }
        }

        /// <summary>
        /// Placement starts at the truncated index itself. Index 2.0 puts item 2 on slot 1 (y 0)
        /// and item 3 on slot 2 (y 140); Index 2.5 moves item 2 halfway toward the top slot 0.
        /// </summary>
        protected override void SetSizeIndex(int intIndex, ref int sizeByTo, ref int cardIndex)
        {
            // sizeByTo is collection len
            // Get size for each side (left or right), the centered is not counted
            sizeByTo = this.positions.Count;

            // Set card from it should Draw and arrange the cards from left-to-right
            cardIndex = intIndex;
        }

        protected override void ApplyEffects(Entity item, Transform2D transform, float decIndex, int e)
        {
            base.ApplyEffects(item, transform, decIndex, e);

            var material2D = item.FindComponent<Material2D>();

            // Opacity uses the same slot pair and fraction; e = 1 with decIndex 0.5 gives Lerp(1,
            // 0.8, 0.5) = 0.9.
            if (this.opacities != null)
            {
                float opacity = MathHelper.Lerp(this.opacities[e], this.opacities[e + 1], decIndex);
                transform.Opacity = opacity;
            }
        }

        protected override void InitializeValues()
        {
            // Carrousel Vertical positions
            this.positions = new List<Vector2>
            {
                new Vector2(0, -700),
                new Vector2(0, 0),
                new Vector2(0, 140),
                new Vector2(0, 175),
                new Vector2(0, 210),
                new Vector2(0, 245)
            };
            
            // Draw orders of the Opponent views
            this.drawOrders = new List<float>
            {
                .31f,
                .32f,
                .33f,
                .34f,
                .35f,
                .36f
            };

            // Carrousel Vertical scales
            this.scales = new List<float>
            {
                1.4f,
                1.2f,
                1f,
                1f,
                1f,
                1f
            };

            // A zero opacity at both ends makes items fade out as they leave at the top or sink
            // below the last visible slot.
            this.opacities = new List<float>()
            {
                0f,
                1f,
                0.8f,
                0.6f,
                0.4f,
                0f
            };

            this.greyScales = new List<float>()
            {
                1f,
                1f,
                0f,
                0f,
                0f,
                0f
            };

            // Current index
            this.index = 0;
        }
    }
}
