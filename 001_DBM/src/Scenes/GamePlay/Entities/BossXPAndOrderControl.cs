/*
 * Builds a boss info panel: a background sprite with a treasure icon, an XP text, an order number
 * and, optionally, a total-damage badge, all as child entities. The constructor creates the
 * children; Refresh later writes a Boss's treasure, XP and PlayerId into them, and the TotalDamage
 * setter updates the damage number. With showTotalDamage false, totalDamage and DamageEntity stay
 * null, so reading or setting TotalDamage then throws a NullReferenceException. Text changes go
 * through update tasks that are started at once with fade effects off.
 */
namespace DBM.Scenes.GamePlay.Entities
{
    using System;
    using WaveEngine.Common.Math;
    using DBM.Common.Entities;
    using DBM.Common.Layers;
    using DBM.Resources;
    using static DBM.Resources.Atlas;
    using DBM.Services;
    using DBMGameModel.Logic;
    using WaveEngine.Components.Graphics2D;
    using WaveEngine.Components.UI;
    using WaveEngine.Extensions.Components;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Services;

    public class BossXPAndOrderControl : BaseDecorator
    {
        /// <summary>
        /// Base local position of the damage number inside DamageEntity; the setter keeps it for
        /// one-character values and moves it left for longer ones.
        /// </summary>
        private readonly Vector2 damageTextPosition = new Vector2(27, -17);

        public Transform2D Transform2D
        {
            // Looked up on each access rather than cached.
            get { return this.entity.FindComponent<Transform2D>(true); }
        }

        private Entity treasure;
        private UpdatableTextBlock order;
        private UpdatableTextBlock xpValue;
        private UpdatableTextBlock totalDamage;

        private CardInfoService cardInfoService;

        public string TotalDamage
        {
            get { return this.totalDamage.TextBlock.Text; }
            set
            {
                // Starts from the base position on every set, so a shorter value after a longer
                // one moves the text back.
                var newPosition = damageTextPosition;
                var transform = totalDamage.Entity.FindComponent<Transform2D>(true);
                // Example: "7" stays at (27, -17), while "12" moves to (22, -17). A null value
                // fails here on Length.
                if (value.Length > 1)
                {
                    newPosition = damageTextPosition + new Vector2(-5, 0);
                }
                
                // The new position is set in the task's additional action instead of directly,
                // alongside the text change.
                this.totalDamage.CreateUpdateTask(value, fadeEffect: false, aditionalAction: (r) =>
                {
                    transform.LocalPosition = newPosition;
                }).Run();
            }
        }

        public Entity DamageEntity { get; private set; }

        public BossXPAndOrderControl(Type layerType, bool showTotalDamage = true)
        {
            // The root carries the background sprite; the children below use small negative local
            // draw orders relative to it.
            this.entity = new Entity()
                   .AddComponent(new Transform2D()
                   {
                       LocalDrawOrder = 0.01f,
                   })
                   .AddComponent(new SpriteAtlasEnum(InGameGUI.bg_position_exp))
                   .AddComponent(new SpriteAtlasRenderer(layerType));

            // The treasure
            this.treasure = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    LocalY = 21,
                    LocalX = 155,
                    LocalScale = new Vector2(0.9f),
                    LocalDrawOrder = -0.0001f,
                })
                .AddComponent(new SpriteAtlasEnum(InGameGUI.mp_icon_treasure_cleric))
                .AddComponent(new SpriteAtlasRenderer(layerType));

            this.entity.AddChild(this.treasure);
            
            this.cardInfoService = WaveServices.GetService<CardInfoService>();

            // Rich text is enabled because Refresh appends a colour-marked "XP" suffix; the text
            // is centred in a 120-wide box.
            this.xpValue = new UpdatableTextBlock(5, 14, layerType, -0.0001f, 0.9f, false, Fonts.arcadepix);
            this.xpValue.TextBlock.RichTextEnabled = true;
            this.xpValue.TextBlock.TextAlignment = TextAlignment.Center;
            this.xpValue.TextBlock.Width = 120f;
            this.Entity.AddChild(xpValue.Entity);

            // Larger 1.4 scale and no rich text, since Refresh writes only the plain PlayerId
            // here.
            this.order = new UpdatableTextBlock(80, 6, layerType, -0.0001f, 1.4f, false, Fonts.arcadepix);
            this.order.TextBlock.TextAlignment = TextAlignment.Center;
            this.order.TextBlock.Width = 50f;

            this.Entity.AddChild(order.Entity);

            if (showTotalDamage)
            {
                // Total damage
                this.DamageEntity = new Entity()
                      .AddComponent(new Transform2D() { LocalX = -80, LocalY = 30, Origin = Vector2.Center })
                      .AddComponent(new SpriteAtlasEnum(InGameGUI.total_damage))
                      .AddComponent(new SpriteAtlasRenderer(layerType));

                this.entity.AddChild(this.DamageEntity);

                // Starts at the same base position the TotalDamage setter uses for one-character
                // values, showing "0".
                this.totalDamage = new UpdatableTextBlock(this.damageTextPosition.X, this.damageTextPosition.Y, layerType, -0.0001f, 0.9f, false, Fonts.arcadepix);
                this.totalDamage.TextBlock.Text = "0";

                this.DamageEntity.AddChild(this.totalDamage.Entity);
            }

        }

        public void Refresh(Boss boss)
        {
            // The texture name comes from the first treasure, lowercased: a treasure whose
            // ToString is "Cleric" gives mp_icon_treasure_cleric, the icon set in the constructor.
            // Assumes Treasures has at least one entry.
            var treasureAsset = string.Format("mp_icon_treasure_{0}", boss.Treasures[0].ToString().ToLowerInvariant());
            treasure.FindComponent<SpriteAtlasEnum>(true).TextureName = treasureAsset;

            // Example: an XP of 150 shows "150" followed by "XP" wrapped in the gold colour
            // markup.
            xpValue.CreateUpdateTask(string.Format("{0}{1}", boss.XP.ToString(), CustomColors.GetRTFColorString("XP", CustomColors.GoldColor)), fadeEffect: false).Run();

            order.CreateUpdateTask(boss.PlayerId.ToString(), fadeEffect: false).Run();
        }
    }
}
