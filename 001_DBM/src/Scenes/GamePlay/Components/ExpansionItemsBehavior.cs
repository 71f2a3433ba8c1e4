/*
 * Builds a horizontally scrolling row of purchase buttons, one per deck passed in, and reacts to
 * taps on them. When dependencies resolve, it hooks the tap gesture, connects the purchase service
 * if needed, places the buttons in the scroll container and sizes its own rectangle to the screen.
 * A tap selects or deselects an unlocked expansion, or opens the purchase screen for it, and
 * raises ExpansionSelected. Every frame, each button is refreshed from the purchase catalog.
 */
using DBM.Common.Components;
using DBM.Extensions;
using static DBM.Resources.Atlas;
using DBM.Scenes.MainMenu;
using DBM.Services.AppPurchase;
using DBM.Storage;
using System;
using System.Collections.Generic;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.GamePlay.Components
{
    public class ExpansionItemsBehavior : Behavior
    {
        [RequiredComponent]
        public TouchGestures TouchGestures;

        [RequiredComponent]
        protected Transform2D Transform2D;

        [RequiredComponent]
        private HorizontalScrollBheavior horizontalScroll;

        private AppPurchaseService appPurchaseService;
        private TimeSpan current;
        private TimeSpan updateInterval;

        public event EventHandler<AppItemInfo> ExpansionSelected;

        public int AvatarIndex { get; private set; }

        public bool Selectable { get; set; }

        private IEnumerable<AppItemInfo> Decks { get; set; }

        public IEnumerable<PurchaseItemButton> ExpansionList { get; private set; }

        public Vector2 CardSize { get; set; }

        public int CardMargin { get; set; }

        /// <summary>
        /// With the default 35-unit margin and 296 x 471 cards, buttons sit 331 units apart.
        /// </summary>
        public ExpansionItemsBehavior(IEnumerable<AppItemInfo> decks)
        {
            this.Selectable = true;
            this.Decks = decks;
            this.ExpansionList = new List<PurchaseItemButton>();
            this.CardMargin = 35;
            this.CardSize = new Vector2(296, 471);
            this.current = TimeSpan.Zero;
            this.updateInterval = TimeSpan.FromSeconds(5);
        }

        private void CreateItems()
        {
            this.appPurchaseService = WaveServices.GetService<AppPurchaseService>();
            // Connects only when not already connected. Buttons are created either way.
            if (!this.appPurchaseService.Connected)
            {
                this.appPurchaseService.ConnectToMarket(false, true);
            }

            var list = new List<PurchaseItemButton>();
            var index = 0;
            foreach (var item in this.Decks)
            {
                // X is index x (margin + width), giving 0, 331, 662 with the defaults. Y is half
                // the card height.
                var component = new PurchaseItemButton((index * (this.CardMargin + this.CardSize.X)), this.CardSize.Y / 2, item);
                this.horizontalScroll.Container.AddChild(component.Entity);
                list.Add(component);
                index++;
            }

            this.ExpansionList = list;
        }

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();
            // Paired with the unsubscribe in DeleteDependencies, so the handler is attached only
            // while dependencies are resolved.
            this.TouchGestures.TouchTap += this.touchGestures_TouchTap;

            this.CreateItems();

            // manualRectwidth like a menu
            var viewportManager = WaveServices.ViewportManager;

            // -Width to adjust the position of the edge of the screen.
            this.Transform2D.Rectangle = new RectangleF(-this.Transform2D.X, 0, viewportManager.VirtualWidth, 500F);
        }

        protected override void DeleteDependencies()
        {
            base.DeleteDependencies();
            this.TouchGestures.TouchTap -= this.touchGestures_TouchTap;
        }

        private void touchGestures_TouchTap(object sender, GestureEventArgs e)
        {
            var index = 0;
            foreach (PurchaseItemButton expansion in this.ExpansionList)
            {
                // Only the first button whose collider holds the tap is handled. ExpansionSelected
                // fires whichever branch SelectExpansion took, including for items marked coming
                // soon.
                if (expansion.RectangleCollider2D.Contain(e.GestureSample.Position))
                {
                    this.SelectExpansion(expansion, index);
                    if (this.ExpansionSelected != null)
                    {
                        this.ExpansionSelected(this, expansion.ItemInfo);
                    }

                    break;
                }

                index++;
            }
        }

        private void SelectExpansion(PurchaseItemButton selectedExpansion, int index)
        {
            // A selected expansion is deselected only while Selectable. Otherwise the tap falls
            // through to the unlocked and locked checks below.
            if (selectedExpansion.IsSelected && this.Selectable)
            {
                selectedExpansion.IsSelected = false;
                // The background swap runs as a task step before the scale-out animation, so the
                // texture changes first.
                this.Owner.Scene.CreateActionTask(() =>
                {
                    selectedExpansion.BackgroundAtlas.TextureValue = Expansions.bg_expansion;
                }).ContinueWith(selectedExpansion.ScaleEffectBehavior.CreateScaleOutTask()).Run();
            }
            else if (!selectedExpansion.ItemInfo.IsCommingSoon)
            {
                // Coming-soon items do nothing here. Unlocked ones toggle selection while
                // Selectable, and every other case pushes a PurchaseScene above the current scene.
                if (selectedExpansion.ItemInfo.IsUnlocked)
                {
                    if (this.Selectable)
                    {
                        selectedExpansion.IsSelected = true;
                        this.Owner.Scene.CreateActionTask(() =>
                        {
                            selectedExpansion.BackgroundAtlas.TextureValue = Expansions.bg_expansion_selected;
                        }).ContinueWith(selectedExpansion.ScaleEffectBehavior.CreateScaleInTask()).Run();
                    }
                    else
                    {
                        var context = new ScreenContext("AppInfoScene", this.Owner.Scene, new PurchaseScene(selectedExpansion.ItemInfo));
                        WaveServices.ScreenContextManager.Push(context);
                    }
                }
                else
                {
                    var context = new ScreenContext("AppInfoScene", this.Owner.Scene, new PurchaseScene(selectedExpansion.ItemInfo));
                    WaveServices.ScreenContextManager.Push(context);
                }
            }
        }

        protected override void Update(TimeSpan gameTime)
        {
            foreach (PurchaseItemButton expansion in this.ExpansionList)
            {
                // Runs every frame for each button, so changes in purchase state show without
                // rebuilding the list.
                var itemFromCatalog = this.appPurchaseService.GetItem(expansion.ItemInfo.ID);
                expansion.Refresh(itemFromCatalog);
            }
        }
    }
}
