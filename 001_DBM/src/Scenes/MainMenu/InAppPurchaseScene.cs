/*
 * Builds the store screen from shared menu decorations, then adds one scrollable entity that lists
 * the local market's store items, with the back button and logo on top. InitBaseAssets must run
 * before anything reads smallLogo, because Resume swaps that entity for a new one. The scroll
 * entity carries its own collider, touch gestures and renderer so it can receive drags on its own.
 */
using System;
using System.Linq;
using DBM.Common;
using DBM.Factories;
using DBM.Scenes.GamePlay.Components;
using DBM.Services.AppPurchase;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.MainMenu
{
    public class InAppPurchaseScene : DBMMenuBaseScene
    {
        private ExpansionItemsBehavior expansionScrollComponent;
        private Entity smallLogo;

        protected override void CreateScene()
        {
            base.CreateScene();

            this.InitBaseAssets();

            var items = WaveServices.GetService<AppPurchaseService>().LocalMarket.StoreItems;
            // More than three items switches to the compact layout, which starts the list further
            // left: x 150 instead of 330, with y 330 in both layouts.
            bool isCompact = items.Count() > 3;

            var position = isCompact ? new Vector2(150, 330) : new Vector2(330, 330);
            var entity = new Entity()
                .AddComponent(new Transform2D { DrawOrder = -2, Position = position, Scale = new Vector2(1.15f) })
                .AddComponent(new HorizontalScrollBheavior());

            // AddComponent returns the entity it was called on, so scrollWrapper and entity are
            // the same object and end up holding all six components.
            var scrollWrapper = entity.AddComponent(new ExpansionItemsBehavior(items) { Selectable = false })
                     .AddComponent(new RectangleCollider2D())
                     .AddComponent(new WaveEngine.Components.Gestures.TouchGestures())
                     .AddComponent(new DummyRenderer2D());

            this.expansionScrollComponent = scrollWrapper.FindComponent<ExpansionItemsBehavior>(true);

            EntityManager.Add(scrollWrapper);
            expansionScrollComponent = scrollWrapper.FindComponent<ExpansionItemsBehavior>(true);

            // Marks this context to keep drawing when another context is pushed over it.
            WaveServices.ScreenContextManager.CurrentContext.Behavior = ScreenContextBehaviors.DrawInBackground;
        }

        public override void Resume()
        {
            base.Resume();

            EntityManager.Remove(this.smallLogo);
            // Resume removes the logo held in smallLogo and adds a new one, so only one logo
            // entity from this field is in the scene at a time.
            this.smallLogo = ControlsFactory.CreateLogo(false);
            EntityManager.Add(this.smallLogo);
        }

        private void InitBaseAssets()
        {
            var background = DBM.Resources.Sprites.Common.menu_bg;

            // Create Background and bla bla
            var torch1Entity = ControlsFactory.CreateTorch(true);
            EntityManager.Add(torch1Entity);

            var torch2Entity = ControlsFactory.CreateTorch(false);
            EntityManager.Add(torch2Entity);

            var bgEntity = ControlsFactory.CreateBackground(background, 0, 0);
            EntityManager.Add(bgEntity);

            var backButtonEntity = ControlsFactory.CreateBackButton(80, 70);
            EntityManager.Add(backButtonEntity);

            this.smallLogo = ControlsFactory.CreateLogo(false);
            EntityManager.Add(this.smallLogo);
        }
    }
}
