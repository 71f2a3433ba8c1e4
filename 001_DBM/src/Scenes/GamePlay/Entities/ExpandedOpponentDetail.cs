/*
 * Builds a side-panel entity that shows an opponent boss's header, XP, wounds, souls and the
 * counts of room and spell cards in hand. The constructor assembles a background sprite,
 * right-edge alignment, fade, movement and show components, then stacks labelled child controls
 * from top to bottom. The panel starts invisible and fully transparent, and a tap anywhere on it
 * calls HidePanel on its show component. A caller sets Boss and then calls Refresh, which pushes
 * the boss's values into the controls kept in fields, running the header and text updates as
 * tasks.
 */
namespace DBM.Scenes.GamePlay.Entities
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;
    using WaveEngine.Framework;
    using WaveEngine.Framework.UI;
    using WaveEngine.Components.UI;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Framework.Animation;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Common.Math;
    using WaveEngine.Extensions.Components;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework.Services;
    using DBM.Services;
    using DBMGameModel.Info;
    using DBMGameModel.Logic;
    using DBM.Resources;
    using DBM.Scenes.GamePlay.Components;
    using DBM.Common.Components;
    using DBM.Common.Entities;
    using DBM.Common.Layers;
    using WaveEngine.Components.Gestures;
    using WaveEngine.Framework.Physics2D;
    using WaveEngine.Components.Graphics2D;
    using DBM.Factories;

    [DataContract]
    public class ExpandedOpponentDetail : BaseDecorator
    {
        /// <summary>
        /// Shared by all instances and incremented on each construction, so every panel's Entity
        /// gets a distinct name: ExpandedOpponentDetail0, ExpandedOpponentDetail1 and so on.
        /// </summary>
        private static int instances;
        /// <summary>
        /// Used only as the vertical gap between the WOUNDS label and the wound icons: LocalY =
        /// yOffset + 22.
        /// </summary>
        private const int LEFT_MARGIN = 22;

        private CardInfoService cardInfoService;

        /// <summary>
        /// Looked up with FindComponent on every access rather than cached.
        /// </summary>
        public Transform2D Transform2D
        {
            get
            {
                return this.entity.FindComponent<Transform2D>();
            }
        }

        public ExpandedOpponentShowComponent ExpandedOpponentShowComponent
        {
            get
            {
                return this.entity.FindComponent<ExpandedOpponentShowComponent>();
            }
        }

        /// <summary>
        /// Must be set before Refresh; while it is null, Refresh leaves every control unchanged.
        /// </summary>
        public Boss Boss { get; set; }

        // controls
        private BossDetailHeaderControl bossHeader;
        /// <summary>
        /// Kept in a field so Refresh can update it; it sits at (66, 62), beside the static XP
        /// label at X 132.
        /// </summary>
        private UpdatableTextBlock bossXPTB;
        private IconCounterControlEntity soulCounter;
        private IconCounterControlEntity woundCounter;
        private UpdatableTextBlock roomCounterTB;
        private UpdatableTextBlock spellCounterTB;

        public ExpandedOpponentDetail()
        {
            // Fetched once here; Refresh uses it to read the boss's XP.
            this.cardInfoService = WaveServices.GetService<CardInfoService>();
            ExpandedOpponentShowComponent expandedOB = new ExpandedOpponentShowComponent()
                {
                    IsAutoHideActive = true
                };

            // Kept in a local so the tap handler can be attached after all children are built.
            TouchGestures cgd_EXPANDED_DETAILS = new TouchGestures();

            // The panel sits 55 units down and is aligned to the right edge with a 205-unit right
            // margin; its FadeBehavior takes 0.5 s.
            this.entity = new Entity("ExpandedOpponentDetail" + instances++) { IsVisible = false }
                .AddComponent(new Transform2D()
                {
                    LocalY = 55,
                    LocalDrawOrder = 0.01f,
                    Opacity = 0,
                })
                .AddComponent(new AnimationUI())
                .AddComponent(new MovementBehavior())
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.5)))
                .AddComponent(expandedOB)
                .AddComponent(new RectangleCollider2D())
                .AddComponent(cgd_EXPANDED_DETAILS)
                .AddComponent(new SpriteAtlasEnum(Resources.Atlas.InGameGUI.bg_boss_detail))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer))
                .AddComponent(new EdgeAlignmentComponent()
                { 
                    HorizontalAlignment=HorizontalAlignment.Right,
                    Margin = new Thickness(0,0,205,0)
                });

            // header
            this.bossHeader = new BossDetailHeaderControl(17, 18, false, -0.00001f);
            this.entity.AddChild(bossHeader.Entity);
            
            // xp
            this.bossXPTB = new UpdatableTextBlock(66, 62, CustomLayers.SidePanelLayer, -0.00001f, 0.8f, true, Fonts.arcadepix);
            this.entity.AddChild(bossXPTB.Entity);

            // Static label that Refresh never touches, unlike bossXPTB.
            TextDrawableBlock xpTB = ControlsFactory.CreateArcadepixTB(132, 62, CustomLayers.SidePanelLayer,0.8f,-0.00001f,false);
            xpTB.Text = "XP";
            this.entity.AddChild(xpTB.Entity);

            // souls, wounds
            this.CreateSoulWoundCounters(17 + 80 + 1);

            // rooms and spells
            this.CreateHandCounters(17 + 80 + 1 + 132);


            // at the end, add close detail tap gesture

            cgd_EXPANDED_DETAILS.TouchTap += (o, e) =>
                {
                    // Any tap on the panel's collider hides it; IsAutoHideActive is also set on
                    // this same show component.
                    expandedOB.HidePanel();
                };
        }

        /// <summary>
        /// Called with yOffset 98 (17 + 80 + 1). The WOUNDS label goes at Y 98, the wound icons at
        /// 120, the SOULS label at 160 and the soul icons at 180, all at X 22.
        /// </summary>
        private void CreateSoulWoundCounters(int yOffset)
        {
            // wounds
            TextDrawableBlock woundsTB = ControlsFactory.CreateArcadepixTB(22, yOffset, CustomLayers.SidePanelLayer, 0.8f, -0.00001f, false);
            woundsTB.Text = "WOUNDS";
            this.entity.AddChild(woundsTB.Entity);
            // Five wound slots and ten soul slots; the starting values 3 and 5 are overwritten by
            // Refresh once a Boss is set.
            woundCounter = new IconCounterControlEntity(Atlas.InGameGUI.wound_icon, Atlas.InGameGUI.wound_icon_empty, 5, -0.00001f);
            woundCounter.Value = 3;
            woundCounter.ElementsMargin = -3;
            woundCounter.Transform2D.LocalX = 22;
            woundCounter.Transform2D.LocalY = yOffset + LEFT_MARGIN;
            this.entity.AddChild(woundCounter.Entity);

            // souls
            TextDrawableBlock soulsTB = ControlsFactory.CreateArcadepixTB(22, yOffset + 62, CustomLayers.SidePanelLayer, 0.8f, -0.00001f, false);
            soulsTB.Text = "SOULS";
            this.entity.AddChild(soulsTB.Entity);
            soulCounter = new IconCounterControlEntity(Atlas.InGameGUI.souls_icon, Atlas.InGameGUI.souls_icon_empty, 10, -0.00001f);
            soulCounter.Value = 5;
            soulCounter.ElementsMargin = -6;
            soulCounter.Transform2D.LocalX = 22;
            soulCounter.Transform2D.LocalY = yOffset + 62 + 20;
            this.entity.AddChild(soulCounter.Entity);
        }

        /// <summary>
        /// Called with yOffset 230 (98 + 132). The ROOM DECK label goes at 230, its icon (centred
        /// at X 47) and counter (X 88) at 280, the SPELL DECK label at 330, and its icon and
        /// counter at 380.
        /// </summary>
        private void CreateHandCounters(int yOffset)
        {
            // rooms
            TextDrawableBlock roomsTB = ControlsFactory.CreateArcadepixTB(22, yOffset, CustomLayers.SidePanelLayer, 0.8f, -0.00001f, false);
            roomsTB.Text = "ROOM DECK";
            this.entity.AddChild(roomsTB.Entity);

            var roomsIcon = new Entity().AddComponent(
                new Transform2D()
                {
                    LocalX = 47,
                    LocalY = yOffset + 50,
                    Origin = Vector2.Center,
                    LocalDrawOrder = -0.00001f,
                })
                .AddComponent(
                new SpriteAtlasEnum(Atlas.InGameGUI.rooms_icon))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer));
            this.entity.AddChild(roomsIcon);

            // Refresh writes the room count here as text such as x3.
            roomCounterTB = new UpdatableTextBlock(88, yOffset + 50, CustomLayers.SidePanelLayer, -0.00001f, 1, true, Fonts.arcadepix);
            this.entity.AddChild(roomCounterTB.Entity);


            // spells
            TextDrawableBlock spellsTB = ControlsFactory.CreateArcadepixTB(22, yOffset + 100, CustomLayers.SidePanelLayer, 0.8f, -0.00001f, false);
            spellsTB.Text = "SPELL DECK";
            this.entity.AddChild(spellsTB.Entity);
            var spellsIcon = new Entity().AddComponent(
                new Transform2D()
                {
                    LocalX = 47,
                    LocalY = yOffset + 150,
                    Origin = Vector2.Center,
                    LocalDrawOrder = -0.00001f,
                })
                .AddComponent(
                 new SpriteAtlasEnum(Atlas.InGameGUI.spells_icon))
                    .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer));
            this.entity.AddChild(spellsIcon);

            spellCounterTB = new UpdatableTextBlock(88, yOffset + 150, CustomLayers.SidePanelLayer, -0.00001f, 1, true, Fonts.arcadepix);
            this.entity.AddChild(spellCounterTB.Entity);

        }


        /// <summary>
        /// Sets the wound and soul counters directly and runs the header refresh task. It then runs
        /// the three text updates as parallel tasks joined with WaitAll; a boss holding 4 room
        /// cards makes the room counter read x4.
        /// </summary>
        public void Refresh()
        {
            if (this.Boss != null)
            {
                // Only the XP value of info is used below.
                var info = cardInfoService.GetCardInfo<BossInfo>(this.Boss);

                this.bossHeader.CreateRefreshTask(this.Boss).Run();

                woundCounter.Value = this.Boss.Wounds;
                soulCounter.Value = this.Boss.Souls;

                TaskFactory.CreateParallelTasks(this.entity.Scene,
                    this.bossXPTB.CreateUpdateTask(info.XP.ToString(),true),
                    this.roomCounterTB.CreateUpdateTask(string.Format("x{0}",this.Boss.RoomsInHand.Count),true),
                    this.spellCounterTB.CreateUpdateTask(string.Format("x{0}", this.Boss.SpellsInHand.Count), true)
                    ).WaitAll().Run();
            }
        }
    }
}
