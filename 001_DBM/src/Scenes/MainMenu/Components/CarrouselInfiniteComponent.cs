/*
 * Lays out deck entities on a circular carousel of five slots and fades them by slot. The hooks
 * overridden from CarrouselComponent supply positions, draw orders, scales and opacities: slot 2
 * is the centre, slots 1 and 3 sit separation to either side, and slots 0 and 4 are hidden with
 * scale and opacity 0.
 */
using DBM.Common.Components;
using DBM.Scenes.MainMenu.Entities;
using System.Linq;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework;
using System.Collections.Generic;

namespace DBM.Scenes.MainMenu.Components
{
    public class CarrouselInfiniteComponent : CarrouselComponent
    {
        List<PlayerNumberDeckEntity> deckList;
        List<float> opacities;

        public PlayerNumberDeckEntity SelectedItem
        {
            // deckList and itemList hold the same items in the same order, so the truncated Index
            // picks the matching deck.
            get { return deckList.ElementAt((int)this.Index); }
        }

        /// <summary>
        /// Being a field initializer, this is set before the base constructor runs, so
        /// InitializeValues can read it even if it is reached from there.
        /// </summary>
        float separation = 380f;

        public CarrouselInfiniteComponent(List<PlayerNumberDeckEntity> items, int initialIndex = 0) : base(initialIndex)
        {
            deckList = items;
            foreach (var item in items)
            {
                itemList.Add(item.Entity);
            }

            this.IsCircular = true;
        }

        protected override void InitializeValues()
        {
            this.positions = new List<Vector2>
            {
                new Vector2(0, 120f),
                new Vector2(separation * -1, -30),
                new Vector2(0, 0),
                new Vector2(separation * 1, -30),
                new Vector2(0, 120f),
            };

            this.drawOrders = new List<float>
            {
                1,
                .9f,
                0,
                .9f,
                1,
            };

            this.scales = new List<float> { 0, .7f, .77f, .7f, 0 };
            this.opacities = new List<float> { 0, 1, 1, 1, 0 };
        }

        protected override void SetSizeIndex(int intIndex, ref int sizeByTo, ref int cardIndex)
        {
            // With five positions sizeByTo is 2 and cardIndex is intIndex - 1; for example,
            // intIndex 3 gives 2.
            sizeByTo = this.positions.Count / 2;
            cardIndex = (intIndex + 1) - sizeByTo;
        }

        protected override void ApplyEffects(Entity item, Transform2D transform, float decIndex, int e)
        {
            base.ApplyEffects(item, transform, decIndex, e);
            // Blends slot e toward slot e + 1, so e must be at most 3; e = 0 with decIndex 0.5
            // gives opacity 0.5 as an item leaves a hidden slot.
            float newOpacity = MathHelper.Lerp(this.opacities[e], this.opacities[e + 1], decIndex);
            transform.Opacity = newOpacity;
        }
    }
}
