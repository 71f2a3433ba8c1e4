namespace DBM.Common.Components
{
    using System.Collections.Generic;
    using DBM.Common.Entities;
    using WaveEngine.Common.Math;
    using WaveEngine.Framework;
    using WaveEngine.Framework.UI;

    /// <summary>
    /// Carrousel component behavior with Opponent's to show
    /// </summary>
    public class CarrouselHorizontalComponent : CarrouselComponent
    {
        const int MARGINW_BTW_CARDS = 190;
        const int MARGINH_BTH_CARDS = 70;

        public CarrouselHorizontalComponent(List<CardEntity> items, int selectedIndex = 0)
            : base(selectedIndex)
        {
            foreach (var card in items)
            {
                this.itemList.Add(card.Entity);
                // Every card gets the same base draw order; relative order comes from the
                // LocalDrawOrder values below.
                card.Transform2D.DrawOrder = 10;
            }
        }

        protected override void InitializeValues()
        {
            // Carrousel horizontal positions
            this.positions = new List<Vector2>
            {
                new Vector2(-(MARGINW_BTW_CARDS * 2), 0),
                new Vector2(-(MARGINW_BTW_CARDS * 2), 0),
                new Vector2(-(MARGINW_BTW_CARDS * 1.8f), 0),
                new Vector2(-(MARGINW_BTW_CARDS * 1.4f), 0),

                new Vector2(0, 0),

                new Vector2(MARGINW_BTW_CARDS * 1.4f, 0),
                new Vector2(MARGINW_BTW_CARDS * 1.8f, 0),
                new Vector2(MARGINW_BTW_CARDS * 2, 0),
                new Vector2(MARGINW_BTW_CARDS * 2, 0)
            };

            // Carrousel horizontal scales
            this.scales = new List<float>
            {
                0.58f,
                0.58f,
                0.61f,
                0.64f,

                1.14f,

                0.64f,
                0.61f,
                0.58f,
                0.58f
            };

            // Draw orders of the Opponent views
            this.drawOrders = new List<float>
            {
                0.5f,
                0.4f,
                0.3f,
                0.2f,

                0.1f,

                0.2f,
                0.3f,
                0.4f,
                0.5f
            };

            // Current index
            this.index = positions.Count / 2;
        }

        protected override void SetSizeIndex(int intIndex, ref int sizeByTo, ref int cardIndex)
        {
            // sizeByTo is fixed
            // Get size for each side (left or right), the centered is not counted
            sizeByTo = this.positions.Count / 2;

            // Set card from it should Draw and arrange the cards from left-to-right
            cardIndex = intIndex + 1 - sizeByTo;
        }
    }
}
