/*
 * Builds the full-height left side panel of the game screen: a title sprite, a vertically
 * scrolling queue of hero cards, a discard-pile button at the bottom and a chain bar background.
 * Touches become two events for other code to handle: ShowHeroesInTown for a card picked in the
 * queue and ShowDiscardPile for the pile. Card state lives in the VerticalScrollQueueComponent.
 * Assigning Gameboard hands the board to that component and refreshes, and the refresh, town and
 * highlight methods delegate to it.
 */
using DBM.Common;
using DBM.Common.Components;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using DBM.Scenes.GamePlay.Components;
using DBMGameModel.Logic;
using DBMGameProject.Storage;
using System;
using System.Collections.Generic;
using WaveEngine.Common;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.UI;

namespace DBM.Scenes.GamePlay.Entities
{
    public class TopLeftPanelEntity : BaseDecorator, IHighLight
    {
        /// <summary>
        /// Width in pixels of the background panel.
        /// </summary>
        public const int WIDTH = 183;

        /// <summary>
        /// Raised with the discard pile background entity as sender when a touch on it is released.
        /// </summary>
        public event EventHandler ShowDiscardPile;

        /// <summary>
        /// Raised with the touched CardEntity as sender and the gesture args, unless that card has
        /// a yellow border.
        /// </summary>
        public event EventHandler ShowHeroesInTown;

        /// <summary>
        /// Title sprite whose texture Refresh swaps according to whether the board has epic heroes
        /// in town.
        /// </summary>
        private SpriteAtlasEnum topTitleAtlas;

        public VerticalScrollQueueComponent ScrollQueueComponent { get; private set; }

        public GameBoard Gameboard
        {
            get { return this.ScrollQueueComponent.Gameboard; }
            // Setting a board updates the title and the queue right away through Refresh.
            set
            {
                this.ScrollQueueComponent.Gameboard = value;
                this.Refresh();
            }
        }

        public TopLeftPanelEntity()
        {
            // Background panel
            entity = ControlsFactory.CreateColorPanel(0, 0, WIDTH, 1080, CustomColors.SidePanelsBackColor, CustomLayers.SidePanelLayer, 0.85f, 0f);
            // Keeps the panel attached to the screen's left edge.
            entity.AddComponent(new EdgeAlignmentComponent() { HorizontalAlignment = HorizontalAlignment.Left });

            // Heores in town icon
            var topTitlePanel = new Entity()
                .AddComponent(new Transform2D { LocalDrawOrder = -0.7f })
                .AddComponent(new SpriteAtlasEnum(Atlas.InGameGUI.heroes_in_town_top))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer, AddressMode.LinearClamp));

            this.topTitleAtlas = topTitlePanel.FindComponent<SpriteAtlasEnum>();

            entity.AddChild(topTitlePanel);

            // Store scroll queue
            var queueEntity = new Entity("HeroeTownQueue")
                .AddComponent(new Transform2D { LocalX = 0, LocalY = 85, LocalDrawOrder = -0.5f })
                .AddComponent(new RectangleCollider2D { })
                .AddComponent(new TouchGestures { })
                .AddComponent(new DummyRenderer2D { })
                .AddComponent(new AlternativeTouchBehavior { })
                .AddComponent(new VerticalScrollQueueComponent { });

            this.ScrollQueueComponent = queueEntity.FindComponent<VerticalScrollQueueComponent>();

            entity.AddChild(queueEntity);

            var touchBehavior = queueEntity.FindComponent<TouchGestures>();
            // Hit-tests each card's collider against the touch point and stops at the first match;
            // when the args aren't GestureEventArgs nothing can match, so no event is raised.
            touchBehavior.TouchPressed += (o, e) =>
            {
                if (this.ShowHeroesInTown != null)
                {
                    CardEntity touchedSprite = null;
                    GestureEventArgs ea = e as GestureEventArgs;
                    foreach (var ce in this.ScrollQueueComponent.CardEntitiesList)
                    {
                        RectangleCollider2D collider = ce.Entity.FindComponent<RectangleCollider2D>();
                        if (collider != null && ea != null && collider.Contain(ea.GestureSample.Position))
                        {
                            touchedSprite = ce;
                            // The gesture position is replaced by the card's position, so the
                            // handler gets where the card is rather than where the touch landed.
                            ea.GestureSample.Position = ce.Transform2D.Position;
                            break;
                        }
                    }

                    // Yellow-bordered cards don't raise the event.
                    if (touchedSprite != null && touchedSprite.Attributes.BorderStyle != BorderStyles.Yellow && this.ShowHeroesInTown != null)
                    {
                        this.ShowHeroesInTown(touchedSprite, ea);
                    }
                }
            };

            // Vertical line
            var verticalLineEntity = ControlsFactory.CreateInGameVerticalLine(HorizontalAlignment.Stretch, CustomLayers.SidePanelLayer);
            // The panel is 183 pixels wide, so the line sits on its last column at x = 182.
            verticalLineEntity.FindComponent<Transform2D>().LocalX = 183 - 1;
            entity.AddChild(verticalLineEntity);

            #region Discard pile
            var dicardPileBg = new Entity()
                .AddComponent(new Transform2D { LocalY = 1080, Origin = Vector2.UnitY, LocalDrawOrder = -0.6f })
                .AddComponent(new SpriteAtlasEnum(Atlas.InGameGUI.discard_pile_bg))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer, AddressMode.LinearClamp))
                .AddComponent(new RectangleCollider2D { })
                .AddComponent(new TouchGestures { });

            entity.AddChild(dicardPileBg);

            var dicardPileTouchBehavior = dicardPileBg.FindComponent<TouchGestures>();
            // Fires on release rather than on press.
            dicardPileTouchBehavior.TouchReleased += (o, e) =>
            {
                if (this.ShowDiscardPile != null)
                {
                    this.ShowDiscardPile(dicardPileBg, EventArgs.Empty);
                }
            };
            #endregion

            GameStats gameStats = Catalog.GetItem<GameStats>();
            var settings = Catalog.GetItem<GameSettings>();

            // The legendary bar appears only when the stats mark a backer and the settings enable
            // legendary mode; otherwise the default bar sprite is used.
            var atlas = gameStats.IsBacker && settings.LegendaryEnabled ? Atlas.InGameGUI.legendary_bar : Atlas.InGameGUI._87_0;

            var chainPanelBackground = new Entity()
                .AddComponent(new Transform2D { LocalY = 907, LocalDrawOrder = -0.9f })
                .AddComponent(new SpriteAtlasEnum(atlas))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer, AddressMode.LinearClamp));

            entity.AddChild(chainPanelBackground);
        }

        /// <summary>
        /// Requires Gameboard to be assigned, since it reads HasEpicHeroesInTown. It turns queue
        /// interaction off and turns it back on only in the continuation of the queue's refresh
        /// task, so the caller must run the returned task for interaction to return.
        /// </summary>
        public ITask Refresh()
        {
            this.ScrollQueueComponent.IsUserInteractionActive = false;

            this.topTitleAtlas.TextureValue = this.Gameboard.HasEpicHeroesInTown ? Atlas.InGameGUI.heroes_in_town_top : Atlas.InGameGUI.heroes_atown_top;

            return TaskFactory.ContinueWith(this.ScrollQueueComponent.Refresh(), () =>
            {
                this.ScrollQueueComponent.IsUserInteractionActive = true;
            });
        }

        public ITask RefreshTownTask()
        {
            // Returns the queue's item-assignment task unchanged.
            return this.ScrollQueueComponent.AssingItemsToHeroes();
        }

        /// <summary>
        /// Highlighting and clearing both delegate to the queue, which holds the card entities; a
        /// null borderStyle is passed through unchanged.
        /// </summary>
        public IDictionary<LogicCardBase, Entity> HighLightCards(IEnumerable<LogicCardBase> cards, BorderStyles borderStyle)
        {
            return this.ScrollQueueComponent.HighLightCards(cards, borderStyle);
        }

        public void CleanHighLightCards(BorderStyles? borderStyle)
        {
            this.ScrollQueueComponent.CleanHighLightCards(borderStyle);
        }
    }
}
