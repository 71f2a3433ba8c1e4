/*
 * Overlays a details view for one store item on top of whatever is below it: a dim backdrop, left,
 * center and right panels, the item's image, title, wrapped description and optional detail lines.
 * The text is laid out top to bottom along one running position, which each block advances by its
 * measured height. A locked item also gets either the number of wins still needed or, for a store
 * item, a price and a purchase button. Both the close button and a finished purchase leave through
 * NavigatedBack.
 */
using System;
using DBM.Common;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Extensions;
using DBM.Factories;
using DBM.Resources;
using DBM.Services.AppPurchase;
using DBM.Storage;
using DBMGameProject.Storage;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.Resources;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.MainMenu
{
    public class PurchaseScene : DBMMenuBaseScene
    {
        /// <summary>
        /// The item this scene shows, given to the constructor; CreateScene reads its image, name,
        /// info, details, lock state and price.
        /// </summary>
        protected AppItemInfo purchaseInfo;

        /// <summary>
        /// The fraction of the virtual width between each screen edge and the inner edge of that
        /// side's panel.
        /// </summary>
        private const float SIDE_PANEL_MARGIN = 0.15f;

        public PurchaseScene(AppItemInfo purchaseInfo)
        {
            this.purchaseInfo = purchaseInfo;
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            // Only depth and stencil are cleared, so the previous screen's colors stay visible
            // behind the black backdrop at 0.3.
            this.ClearFlags = ClearFlags.DepthAndStencil;

            var blackBackgroundEntity = ControlsFactory.CreateBlackBack(0.3f, 5);
            EntityManager.Add(blackBackgroundEntity);

            // Panels
            var leftPanelEntity = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = new Vector2(1, 0.5f),
                    X = WaveServices.ViewportManager.VirtualWidth * SIDE_PANEL_MARGIN,
                    Y = WaveServices.ViewportManager.VirtualHeight * 0.5f
                })
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new SpriteAtlasEnum(Atlas.Expansions.left_panel))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer));

            // The left panel's origin of (1, 0.5) puts its right edge at 15% of the virtual width,
            // centered vertically.
            this.EntityManager.Add(leftPanelEntity);

            // The right panel reuses the left panel sprite flipped horizontally. Its origin of (0,
            // 0.5) puts its left edge at 85% of the width, mirroring the left panel.
            var rightPanel = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = new Vector2(0, 0.5f),
                    X = WaveServices.ViewportManager.VirtualWidth * (1 - SIDE_PANEL_MARGIN),
                    Y = WaveServices.ViewportManager.VirtualHeight * 0.5f,
                    Effect = SpriteEffects.FlipHorizontally
                })
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new SpriteAtlasEnum(Atlas.Expansions.left_panel))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer));

            this.EntityManager.Add(rightPanel);

            // The center panel is stretched horizontally by VirtualWidth * (0.7 / 6); with a
            // virtual width of 1280 that is a scale of about 149.3.
            var centerPanel = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    X = WaveServices.ViewportManager.VirtualWidth * 0.50f,
                    Y = WaveServices.ViewportManager.VirtualHeight * 0.50f,
                    XScale = WaveServices.ViewportManager.VirtualWidth * ((1f - 2 * SIDE_PANEL_MARGIN) / 6)
                })
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new SpriteAtlasEnum(Atlas.Expansions.center_panel))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer));
            this.EntityManager.Add(centerPanel);

            // Positioned locally, so once it is added as a child of the right panel it sits 270
            // units above that panel's origin.
            var closePurchaseButton = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    LocalDrawOrder = -0.01f,
                    LocalY = -270,
                })
                .AddComponent(new SpriteAtlasEnum(Atlas.Expansions.close_panel))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointClamp))
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchGestures());

            var closeGestures = closePurchaseButton.FindComponent<TouchGestures>();

            // Pressing shows the pressed texture; releasing restores the normal texture and then
            // closes the scene.
            closeGestures.TouchPressed += (o, e) =>
                closePurchaseButton.FindComponent<SpriteAtlasEnum>().TextureValue = Atlas.Expansions.close_panel_pressed;
            closeGestures.TouchReleased += (o, e) =>
                    {
                        closePurchaseButton.FindComponent<SpriteAtlasEnum>().TextureValue = Atlas.Expansions.close_panel;
                        NavigatedBack();
                    };

            rightPanel.AddChild(closePurchaseButton);

            // The image and all the text below use fixed virtual coordinates, not coordinates
            // taken from the panel positions.
            var image = new Entity()
                .AddComponent(new Transform2D()
                {
                    X = 200,
                    Y = 240,
                    LocalDrawOrder = -0.1f,
                    Scale = new Vector2(1.2f)
                })
                .AddComponent(new SpriteAtlasEnum(purchaseInfo.Image))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointClamp));
            this.EntityManager.Add(image);

            var position = new Vector2(550, 240);
            var titleTextBlock = ControlsFactory
                .CreateArcadepixTB(position.X, position.Y, CustomColors.GoldColor, null, localDrawOrder: -0.1f);
            titleTextBlock.Text = purchaseInfo.Name.ToUpperInvariant();

            this.EntityManager.Add(titleTextBlock);

            // Description Text
            var descriptionTB = new TextDrawableBlock(string.Format("TextBlock_{0}", Guid.NewGuid()), CustomLayers.BackAlphaLayer)
            {
                FontPath = ResourceManager.GetResourcePath(Fonts.arcadepix),
                RichTextEnabled = true,
                TextWrapping = true,
                Width = 630,
                LineSpacing = 8,
                DrawOrder = -1f,
                Text = purchaseInfo.Info.ToUpperInvariant()
            };
            var transform = descriptionTB.Entity.FindComponent<Transform2D>();
            // The += moves the running position down 60, from (550, 240) to (550, 300), and also
            // places the description there.
            transform.Position = position += new Vector2(0, 60);

            // Moves past the description by its measured height, using the same width of 630 and
            // line spacing of 8 that the block is built with.
            position += new Vector2(0, purchaseInfo.Info.Heigth(630, 8, 1, 30));

            this.EntityManager.Add(descriptionTB);

            // DetailsExpanded is optional; when it is null, no detail lines are drawn and the
            // running position stops after the description.
            if (purchaseInfo.DetailsExpanded != null)
            {
                foreach (var info in purchaseInfo.DetailsExpanded)
                {
                    // Each detail line gets an icon at the running position, and its text is
                    // placed 30 units to the right of the icon.
                    var star = new Entity()
                        .AddComponent(new Transform2D()
                        {
                            LocalPosition = position,
                            DrawOrder = -1F,
                        })
                        .AddComponent(new SpriteAtlasEnum(Atlas.InGameGUI.souls_icon))
                        .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointClamp));
                    this.EntityManager.Add(star);

                    var detailsTextBlock = new TextDrawableBlock(string.Format("TextBlock_{0}", Guid.NewGuid()), CustomLayers.BackAlphaLayer)
                    {
                        FontPath = ResourceManager.GetResourcePath(Fonts.arcadepix),
                        RichTextEnabled = true,
                        TextWrapping = true,
                        LineSpacing = 8,
                        Width = 600,
                        DrawOrder = -1f,
                        Text = info.ToUpperInvariant()
                    };
                    var detailsTransform = detailsTextBlock.Entity.FindComponent<Transform2D>();

                    detailsTransform.Position = new Vector2(30, 0) + position;
                    this.EntityManager.Add(detailsTextBlock.Entity);

                    // Moves the running position below this line, measured at the 600 width of its
                    // own text block, so the next icon and text start underneath it.
                    position += new Vector2(0, info.Heigth(600, 8, 1, 20));
                }
            }

            var appPurchase = WaveServices.GetService<AppPurchaseService>();
            var stats = WaveEngine.Components.Catalog.GetItem<GameStats>();


            // An unlocked item gets no extra controls. For a locked item, a positive WinsToUnlock
            // takes precedence over a store purchase, and an item that is neither shows nothing
            // here.
            if (!purchaseInfo.IsUnlocked)
            {
                // Show Wins this soul need to be unlocked
                if (purchaseInfo.WinsToUnlock > 0)
                {
                    var winsRequired = ControlsFactory
                    .CreateArcadepixTB(780, 740, CustomColors.GoldColor, null, localDrawOrder: -0.1f);
                    // Shows the wins still needed; for example, 10 required and 4 total wins reads
                    // "6 WINS TO UNLOCK!".
                    winsRequired.Text = string.Format("{0} WINS TO UNLOCK!", purchaseInfo.WinsToUnlock - stats.TotalWins());

                    this.EntityManager.Add(winsRequired);
                }
                else if (purchaseInfo is AppStoreInfo)
                {
                    // Show button to buy with the money related to this soul
                    var purchaseStore = purchaseInfo as AppStoreInfo;
                    var buyButton = new ButtonWithLabelEntity(
                        new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.73f, WaveServices.ViewportManager.VirtualHeight * .74f),
                        CustomLayers.BackAlphaLayer,
                        Atlas.InGameGUI.bt_apply_effects,
                        Atlas.InGameGUI.bt_apply_effects_pressed)
                    {
                        Label = CustomColors.GetRTFColorString("PURCHASE", CustomColors.GoldColor, true)
                    };

                    // The scene navigates back once the awaited PurchaseItem call has completed.
                    buyButton.ButtonTap += async (o, e) =>
                                               {
                                                   await appPurchase.PurchaseItem(purchaseStore.ID);
                                                   this.NavigatedBack();
                                               };
                    this.EntityManager.Add(buyButton);

                    // The price label and the price value sit at fixed positions near the buy
                    // button; the value comes from PriceWithFallbackValue.
                    var cost = ControlsFactory.CreateArcadepixTB(920, 700, CustomColors.White, null, 1.2f);
                    cost.Text = "PRICE:";
                    this.EntityManager.Add(cost);

                    var costNumber = ControlsFactory.CreateArcadepix2TB(1040, 680, CustomColors.GoldColor, 2.2f);
                    costNumber.Text = string.Format("{0}", purchaseStore.PriceWithFallbackValue());
                    this.EntityManager.Add(costNumber);
                }

            }
        }
    }
}
