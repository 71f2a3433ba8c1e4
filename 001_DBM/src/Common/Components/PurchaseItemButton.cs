/*
 * Builds a store tile for one item as a tree of entities. The root holds the background sprite, a
 * collider and a 0.3 second cubic ease-in-out scale effect between 1.0 and 1.1. Its children are
 * the item image, a status band, a container of detail rows, and a holder that carries the price
 * text for AppStoreInfo items. Refresh sets which children show and which band texture is used,
 * based on the item's state. The constructor ends by calling Refresh, so the tile's first look
 * already follows the item.
 */
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using static DBM.Resources.Atlas;
using DBM.Storage;
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;

namespace DBM.Common.Components
{
    public class PurchaseItemButton : BaseDecorator
    {
        public ScaleEffectBehavior ScaleEffectBehavior { get; private set; }
        public RectangleCollider2D RectangleCollider2D { get; private set; }

        public SpriteAtlasEnum BackgroundAtlas { get; set; }

        private Vector2 minScale;
        private Vector2 maxScale;

        private Entity bandEntity;
        SpriteAtlasEnum bandAtlas;

        private Entity detailsEntity;

        private TextDrawableBlock priceEntity;

        public bool IsSelected;

        public AppItemInfo ItemInfo;

        public PurchaseItemButton(float x, float y, AppItemInfo itemInfo)
        {
            // The same range is used for the scale effect and for the root's starting Scale, so
            // the tile starts at its smallest size.
            this.minScale = new Vector2(1.0f);
            this.maxScale = new Vector2(1.1f);
            this.IsSelected = false;
            this.ItemInfo = itemInfo;

            var cube1 = new CubicEase();
            cube1.EasingMode = EasingMode.EaseInOut;


            this.ScaleEffectBehavior = new ScaleEffectBehavior(System.TimeSpan.FromSeconds(0.3f))
            {
                MinScale = this.minScale,
                MaxScale = this.maxScale,
                EasingFunction = cube1,
            };

            this.RectangleCollider2D = new RectangleCollider2D();

            this.BackgroundAtlas = new SpriteAtlasEnum(Expansions.bg_expansion);

            this.entity = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    LocalX = x,
                    LocalY = y,
                    Scale = this.minScale
                })
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearClamp))
                .AddComponent(this.BackgroundAtlas)
                .AddComponent(this.RectangleCollider2D)
                .AddComponent(this.ScaleEffectBehavior);



            // Places the item image 60 units above the tile centre. Coming-soon items are drawn at
            // 0.75 opacity, and their material Amount is 0 instead of 1.
            var cardTransfrom = new Transform2D()
            {
                Origin = Vector2.Center,
                LocalY = -60,
                LocalDrawOrder = -0.1f,
                Opacity = itemInfo.IsCommingSoon ? 0.75f : 1,
            };

            var cardMaterial = new CardMaterial(itemInfo.Image, CustomLayers.BackAlphaLayer)
            {
                Amount = itemInfo.IsCommingSoon ? 0 : 1,
            };

            var cardEntity = new Entity()
                .AddComponent(cardTransfrom)
                .AddComponent(new Material2D(cardMaterial))
                .AddComponent(new CardRenderer());

            this.entity.AddChild(cardEntity);



            // The buy-now texture is only a starting value; Refresh swaps the texture for the
            // item's state.
            bandAtlas = new SpriteAtlasEnum(Expansions.buy_now_band);
            this.bandEntity = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    LocalY = 40,
                    LocalDrawOrder = -0.2f,
                })
                .AddComponent(this.bandAtlas)
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearClamp));

            this.entity.AddChild(bandEntity);

            // Groups every detail row under one entity, so Refresh can show or hide them all with
            // a single flag.
            this.detailsEntity = new Entity()
                .AddComponent(new Transform2D()
                {
                    LocalDrawOrder = -0.2f,
                });

            this.entity.AddChild(this.detailsEntity);

            if (itemInfo.Details != null)
            {
                var deltaY = 0;
                foreach (var detail in itemInfo.Details)
                {
                    // Rows stack 14 units apart starting at y 60. For example, the third detail
                    // (deltaY 2) is placed at (-60, 88).
                    var detailEntity = new PurchaseDetailEntity(new Vector2(-60, 60 + 14 * deltaY), detail);
                    this.detailsEntity.AddChild(detailEntity.Entity);
                    deltaY++;
                }
            }

            var mirrorEntity = new Entity()
                .AddComponent(new Transform2D
                {
                    LocalY = 30,
                    LocalDrawOrder = -0.2f,
                });
            this.entity.AddChild(mirrorEntity);

            // The price text is created only for AppStoreInfo items. For other items priceEntity
            // stays null, which is why Refresh checks it before use.
            if (itemInfo is AppStoreInfo)
            {
                var appStoreInfo = itemInfo as AppStoreInfo;
                this.priceEntity = ControlsFactory.CreateArcadepix2TB(-80, 120, CustomColors.GoldColor, 1.8f, -1);
                this.priceEntity.Text = appStoreInfo.PriceWithFallbackValue();
                mirrorEntity.AddChild(this.priceEntity.Entity);
            }

            this.Refresh(itemInfo);
        }

        /// <summary>
        /// Checks are made in priority order: coming soon, then unlocked, then locked. A
        /// coming-soon item is handled as coming soon whatever its unlocked flag says.
        /// </summary>
        public void Refresh(AppItemInfo itemInfo)
        {
            this.ItemInfo = itemInfo;

            if (this.ItemInfo.IsCommingSoon)
            {
                // For coming soon, the band shows the coming-soon texture, and both the price and
                // the details are hidden.
                this.bandEntity.IsVisible = true;
                this.bandAtlas.TextureValue = Expansions.coming_soon_band;

                if (this.priceEntity != null)
                {
                    this.priceEntity.IsVisible = false;
                }

                this.detailsEntity.IsVisible = false;
            }
            else if (this.ItemInfo.IsUnlocked)
            {
                // For unlocked items, the band is hidden and the details are shown.
                this.bandEntity.IsVisible = false;
                this.detailsEntity.IsVisible = true;

                if (this.priceEntity != null)
                {
                    this.priceEntity.IsVisible = false;
                }
            }
            else
            {
                // The item is locked and still needs wins. The band shows the blocked texture, and
                // the visibility of the details and the price is not changed here.
                if (itemInfo.WinsToUnlock > 0)
                {
                    this.bandEntity.IsVisible = true;
                    this.bandAtlas.TextureValue = Expansions.blocked_band;
                }
                else
                {
                    // The item is locked and needs no wins, so it can be bought. The band shows
                    // buy now and the details are hidden. For AppStoreInfo items, the price is
                    // shown with freshly read text.
                    this.bandEntity.IsVisible = true;
                    this.bandAtlas.TextureValue = Expansions.buy_now_band;
                    this.detailsEntity.IsVisible = false;

                    if (itemInfo is AppStoreInfo)
                    {
                        this.priceEntity.IsVisible = true;
                        var appStoreInfo = itemInfo as AppStoreInfo;
                        this.priceEntity.Text = appStoreInfo.PriceWithFallbackValue();
                    }
                }
            }
        }
    }
}
