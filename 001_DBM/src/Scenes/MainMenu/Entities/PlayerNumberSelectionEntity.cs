/*
 * Builds the player-count picker: an infinite carousel of six decks (2, 3 and 4 players, listed
 * twice) above a background panel that shows the centred deck's player count. When the carousel
 * index changes, the number is updated and every deck gets a Select or UnSelect task. Taps on
 * either side of the centre step the carousel. RefreshFullGameAvailable reads the purchase state;
 * until it is called, isFullGameAvailable is false, so side taps open the unlock scene.
 */
using DBM.Common;
using DBM.Common.Components;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using DBM.Scenes.MainMenu.Components;
using DBM.Services.AppPurchase;
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Adapter;
using WaveEngine.Common;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.Sound;
using WaveEngine.Framework.UI;

namespace DBM.Scenes.MainMenu.Entities
{
    public class PlayerNumberSelectionEntity : BaseDecorator
    {
        /// <summary>
        /// Holds the same deck objects the carousel was given, so index i in IndexChanged refers to
        /// the carousel's item i.
        /// </summary>
        private List<PlayerNumberDeckEntity> deckList = null;
        private bool isFullGameAvailable;

        public PlayerNumberDeckEntity Selected
        {
            get { return Entity.FindComponent<CarrouselInfiniteComponent>().SelectedItem; }
        }

        public PlayerNumberSelectionEntity(float x, float y)
        {
            float carrouselWidth = 1200f;

            //DECK INIT
            deckList = new List<PlayerNumberDeckEntity>
            {
                new PlayerNumberDeckEntity(2),
                new PlayerNumberDeckEntity(3),
                new PlayerNumberDeckEntity(4),
                new PlayerNumberDeckEntity(2),
                new PlayerNumberDeckEntity(3),
                new PlayerNumberDeckEntity(4)
            };

            //ENTITY INIT
            this.entity = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    X = x,
                    Y = y,
                    Rectangle = new RectangleF(0, 0, carrouselWidth, 400)
                })
                .AddComponent(new DummyRenderer2D())
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchGestures())
                .AddComponent(new CarrouselInfiniteComponent(deckList, 0))
                .AddComponent(new CarrouselDragBehavior());


            //BACKGROUND INIT
            Entity backGround = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    Y = -220f,
                })
                .AddComponent(new SpriteAtlasEnum(DBM.Resources.Atlas.Common.bg_number))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearWrap))
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.5)));

            this.entity.AddChild(backGround);

            //TEXT COUNT INIT
            var numberTxtGold = ControlsFactory.CreateArcadepixTB(
                -28f,
                -34f,
                CustomLayers.BackAlphaLayer,
                3f,
                localDrawOrder: -0.01f);
            // Starts at 2 to match deck 0, which is the carousel's initial index.
            numberTxtGold.Text = "2";
            numberTxtGold.Entity.AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.5)));
            numberTxtGold.TextAlignment = WaveEngine.Components.UI.TextAlignment.Center;

            backGround.AddChild(numberTxtGold.Entity);


            //COMPONENT ACTIONS INITI
            var carrousel = this.entity.FindComponent<CarrouselComponent>(false);
            carrousel.IndexChanged += (s, o) =>
            {
                // The index is fractional while the carousel moves, and rounding picks the nearest
                // deck. For example, 2.6 selects deck 3 (four players), and every other deck gets
                // an UnSelect task.
                int actualIndex = (int)Math.Round(carrousel.Index);
                for (int i = 0; i < deckList.Count; i++)
                {
                    if (i == actualIndex)
                    {
                        numberTxtGold.Text = deckList[i].NumberOfPlayers.ToString();
                        deckList[i].Select().Run();
                    }
                    else
                    {
                        deckList[i].UnSelect().Run();
                    }
                }
            };
            var carrouselDrag = this.entity.FindComponent<CarrouselDragBehavior>();

            var transform = this.entity.FindComponent<Transform2D>();

            this.entity.FindComponent<TouchGestures>().TouchTap += (s, e) =>
            {
                var mousePosition = e.GestureSample.Position.X;
                // Taps more than a sixth of the rectangle width from the centre count as side
                // taps. For the 1200-wide carousel that is 200 units, so taps in the middle 400
                // units are ignored.
                float signalDelimiter = (transform.Rectangle.Width / 6f);

                var isLeftSide = mousePosition < (transform.Position.X - signalDelimiter);
                var isRightSide = mousePosition > (transform.Position.X + signalDelimiter);

                if (this.isFullGameAvailable)
                {
                    if (isLeftSide)
                    {
                        // Puts the drag behaviour into its move state and nudges the index by 0.01
                        // in the same direction.
                        carrouselDrag.State = CarrouselDragBehavior.CarrouselDragStates.MoveLeft;
                        carrousel.Index -= 0.01f;
                    }
                    else if (isRightSide)
                    {
                        carrouselDrag.State = CarrouselDragBehavior.CarrouselDragStates.MoveRight;
                        carrousel.Index += 0.01f;
                    }
                }
                else if (isLeftSide || isRightSide)
                {
                    (this.entity.Scene as DBMMenuBaseScene).ShowFullGameUnlockScene();
                }
            };
        }

        public void RefreshFullGameAvailable()
        {
            var appPurchaseService = WaveServices.GetService<AppPurchaseService>();
            this.isFullGameAvailable = appPurchaseService.LocalMarket.IsFullGameUnlocked;

            // Dragging is enabled only when the full game is unlocked.
            this.entity.FindComponent<CarrouselDragBehavior>().IsActive = this.isFullGameAvailable;

            // The first deck, the two-player one, is left as it is; the other five follow the
            // purchase state.
            foreach (var deck in this.deckList.Skip(1))
            {
                deck.IsCardsActive = this.isFullGameAvailable;
            }
        }
    }
}
