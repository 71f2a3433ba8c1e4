/*
 * Shows a vertical carousel of cards. CarrouselVerticalComponent receives a copy of the card list,
 * and a touch gesture component switches on a drag behaviour when pressed. The selected card is
 * found by rounding the carousel's fractional Index and indexing the same copy. EnableDrag and the
 * two touch events pass straight through to the gesture component.
 */
using DBM.Common.Components;
using DBM.Common.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;

namespace DBM.Scenes.GamePlay.Entities
{
    public class SlotDetailEntity : BaseDecorator
    {
        #region Fields

        /// <summary>
        /// Backs EnableDrag and the public touch events; the constructor also attaches its own
        /// press and release handlers.
        /// </summary>
        private TouchGestures touchestures;
        private List<CardEntity> itemList;

        #endregion

        #region Public properties

        /// <summary>
        /// Toggles the gesture component, not the carousel drag behaviour itself.
        /// </summary>
        public bool EnableDrag
        {
            get { return this.touchestures.IsActive; }
            set { this.touchestures.IsActive = value; }
        }

        public event EventHandler<GestureEventArgs> TouchReleased
        {
            add { this.touchestures.TouchReleased += value; }
            remove { this.touchestures.TouchReleased -= value; }
        }

        public event EventHandler<GestureEventArgs> TouchPressed
        {
            add { this.touchestures.TouchPressed += value; }
            remove { this.touchestures.TouchPressed -= value; }
        }
        public ButtonWithLabelEntity ApplyCard;
        /// <summary>
        /// Assigned in the constructor to the same carousel instance that is added to the entity.
        /// </summary>
        public CarrouselVerticalComponent Carrusel;
        public RectangleCollider2D RectangleCollider2D;

        /// <summary>
        /// Indexes the list copy kept by the constructor; with an empty list, ElementAt throws.
        /// </summary>
        public CardEntity SelectedCard
        {
            get { return itemList.ElementAt(this.SelectedIndex); }
        }

        public int SelectedIndex
        {
            get
            {
                // Math.Round rounds halves to even by default, so an Index of 1.4 gives 1, 1.5
                // gives 2 and 2.5 gives 2.
                return
                    (int)Math.Round(this.entity.FindComponent<CarrouselVerticalComponent>().Index);
            }
        }

        #endregion

        #region Constructor

        public SlotDetailEntity(IEnumerable<CardEntity> items, float width = 400, float height = 600, float scale = 1, float drawOrder = 1)
        {
            // The list is copied once, so SelectedCard and the carousel both see the items as they
            // were at construction.
            this.itemList = items.ToList();
            Carrusel = new CarrouselVerticalComponent(itemList.Cast<CardEntity>().ToList());
            // The rectangle is centred on the entity's position; the defaults 400 by 600 give a
            // rectangle from (-200, -300) to (200, 300), then scaled.
            this.entity = new Entity()
                .AddComponent(new Transform2D()
                {
                    Rectangle = new RectangleF(-width / 2, -height / 2, width, height),
                    Scale = new Vector2(scale),
                    DrawOrder = drawOrder
                })
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchGestures())
                .AddComponent(Carrusel)
                .AddComponent(new CarrouselDragBehavior()
                {
                    IsActive = false,
                    DragMode = CarrouselDragBehavior.DragModes.Vertical
                });
            // The drag behaviour starts inactive. The press handler activates it, and nothing here
            // turns it off again.
            var dragg = this.entity.FindComponent<CarrouselDragBehavior>(true);
            touchestures = this.entity.FindComponent<TouchGestures>(true);
            RectangleCollider2D = this.entity.FindComponent<RectangleCollider2D>(true);

            
            touchestures.TouchPressed += (o, e) =>
                {
                    dragg.State = CarrouselDragBehavior.CarrouselDragStates.Pressed;
                    dragg.IsActive = true;
                };
            // A release only sets the state to Released; IsActive stays true.
            touchestures.TouchReleased += (o, e) =>
                {
                    dragg.State = CarrouselDragBehavior.CarrouselDragStates.Released;
                };
        }
        #endregion
        
    }
}
