/*
 * Lays out a list of entities as a carousel driven by a fractional Index. Subclasses supply slot
 * positions, scales and draw orders in InitializeValues, which the constructor calls, and choose
 * the first item to place in SetSizeIndex. Setting Index wraps it when circular or clamps it
 * otherwise. UpdateValues then hides every item and places consecutive items between neighbouring
 * slot pairs, interpolating by the fractional part of Index. When the rounded index changes, a
 * shuffle sound plays and IndexChanged fires. Refresh swaps in new child entities and reapplies
 * the current index.
 */
namespace DBM.Common.Components
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DBM.Common.Entities;
    using static DBM.Resources.Audio;
    using DBM.Services;
    using Math = System.Math;
    using WaveEngine.Common.Math;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Services;

    /// <summary>
    /// Base component to managed the differents kind of carrousels
    /// </summary>
    public abstract class CarrouselComponent : Component
    {
        protected List<Entity> itemList;
        protected List<Vector2> positions;
        protected List<float> scales;
        protected List<float> drawOrders;

        private AudioService audioService;

        /// <summary>
        /// This holds the last rounded index seen, so the sound and IndexChanged fire only when it
        /// changes.
        /// </summary>
        private int lastIndex = int.MinValue;

        protected float index;
        protected int initialIndex;

        public CarrouselComponent(int initialIndex)
        {
            this.itemList = new List<Entity>();

            this.initialIndex = initialIndex;
            // This runs inside the base constructor, before the derived constructor body. Subclass
            // field initializers have run by then, but the items are not yet added.
            this.InitializeValues();
        }

        protected abstract void InitializeValues();

        public event EventHandler IndexChanged;    

        public float Index
        {
            get
            {
                return this.index;
            }

            set
            {
                if (this.IsCircular)
                {
                    // Wrapping example with 5 items: 6.2 becomes 1.2, and -0.5 stays -0.5 after %
                    // and then becomes 4.5.
                    this.index = value % this.itemList.Count;
                    if (this.index < 0)
                    {
                        this.index = this.itemList.Count + this.index;
                    }
                }
                else
                {
                    // Non-circular values are clamped to [0, Count-1]. With an empty list this
                    // resolves to 0.
                    this.index = Math.Max(0, Math.Min(value, this.itemList.Count - 1));
                }

                this.UpdateValues();
            }
        }

        public bool IsCircular { get; set; }

        public string SelectedName
        {
            get
            {
                // The cast truncates, so an Index of 2.7 names item 2 even though rounding would
                // give 3.
                return this.itemList.ElementAt((int)this.index).Name;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Items become hidden children only on the first initialization.
            if (!this.isInitialized)
            {
                this.audioService = WaveServices.GetService<AudioService>();

                foreach (var card in this.itemList)
                {
                    card.IsVisible = false;
                    this.Owner.AddChild(card);
                }

                this.index = this.initialIndex;
                this.lastIndex = this.initialIndex;
                this.UpdateValues();
            }
        }

        private void UpdateValues()
        {
            int intIndex = (int)this.index;
            int intRoundIndex = (int)Math.Round((double)this.index);

            if (this.lastIndex != intRoundIndex)
            {
                if (this.audioService != null)
                {
                    // Comparing the new rounded index with the last one decides which direction's
                    // sound plays.
                    if (intRoundIndex > this.lastIndex)
                    {
                        this.audioService.Play(Sfx.ui_shuffle_left);
                    }
                    else
                    {
                        this.audioService.Play(Sfx.ui_shuffle_right);
                    }                    
                }

                this.OnIndexChanged();
                this.lastIndex = intRoundIndex;
            }

            // Arrange index to interpolate correctly
            float decIndex = 1 - (this.index - intIndex);

            // How much cards are shown by to (right or left).
            // This value should be changed by each views depending on necessities
            int sizeByTo = 0;

            int cardIndex = 0;
            // decIndex is 1 minus the fraction. For example, Index 2.25 gives intIndex 2 and
            // decIndex 0.75, so each item sits 75% of the way from slot e toward slot e+1, and a
            // whole Index puts each item exactly on slot e+1.
            this.SetSizeIndex(intIndex, ref sizeByTo, ref cardIndex);

            // First, we set all cards not visible.
            foreach (var item in this.itemList)
            {
                // Everything is hidden first, so items that land in no slot pair stay hidden.
                item.IsVisible = false;
            }

            // From rightest to leftest card, set correct tranformation by each card and indexs
            for (int e = 0; e < this.positions.Count - 1; e++)
            {
                // Out of range in a non-circular carousel, item stays null and the slot pair is
                // left empty. The loop runs Count-1 times because each pass uses slots e and e+1.
                Entity item = null;

                // check the cardIndex is into bounds
                if (cardIndex >= 0 && cardIndex < this.itemList.Count)
                {
                    item = this.itemList.ElementAt(cardIndex);
                }
                else if (this.IsCircular)
                {
                    if (cardIndex < 0)
                    {
                        // The double modulo makes negative indexes positive: -1 with 5 items gives
                        // (-1 + 5) % 5 = 4.
                        item = this.itemList.ElementAt(((cardIndex % this.itemList.Count) + this.itemList.Count) % this.itemList.Count);
                    }
                    else if (cardIndex >= this.itemList.Count)
                    {
                        item = this.itemList.ElementAt(cardIndex % this.itemList.Count);
                    }
                }
                
                if (item != null)
                {
                    var itemTransform = item.FindComponent<Transform2D>();
                    this.ApplyEffects(item, itemTransform, decIndex, e);
                }

                // increment cardIndex
                cardIndex++;
            }
        }

        /// <summary>
        /// Overrides can call this and then add effects interpolated with the same decIndex and
        /// slot pair.
        /// </summary>
        protected virtual void ApplyEffects(Entity item, Transform2D transform, float decIndex, int e)
        {
            // Set visible, only de visible cards are showed
            item.IsVisible = true;

            Vector2 position = Vector2.Lerp(this.positions[e], this.positions[e + 1], decIndex);
            transform.LocalX = position.X;
            transform.LocalY = position.Y;

            float scale = MathHelper.Lerp(this.scales[e], this.scales[e + 1], decIndex);
            transform.LocalXScale = scale;
            transform.LocalYScale = scale;

            float drawOrder = MathHelper.Lerp(this.drawOrders[e], this.drawOrders[e + 1], decIndex);
            transform.LocalDrawOrder = drawOrder;
        }

        protected abstract void SetSizeIndex(int intIndex, ref int sizeByTo, ref int cardIndex);

        protected void OnIndexChanged()
        {
            EventHandler handler = this.IndexChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void Refresh(List<Entity> newItems)
        {
            // remove old items
            foreach (var item in this.itemList)
            {
                // Old items are removed from the owner by entity name.
                this.Owner.RemoveChild(item.Name);
            }

            // add new items
            this.itemList = newItems;
            foreach (var item in this.itemList)
            {
                item.IsVisible = false;
                this.Owner.AddChild(item);
            }

            // Update and Draw
            this.lastIndex = -1;
            this.Index = this.index;
        }
    }
}
