/*
 * Shows one opponent boss in a side panel: a header, soul and wound counts, four treasure counts
 * and the number of room and spell cards in hand. The constructor builds a tinted panel pinned to
 * the top-right corner and adds each child control in turn. It keeps references to the controls
 * Refresh later rewrites. Setting Boss always calls Refresh, which copies the boss's values into
 * the counters and starts animated text updates for the hand counts. The IHighLight methods only
 * change the border style of a glow child, so the panel can be marked when its boss is among a
 * given set of cards.
 */
using DBM.Common;
using DBM.Common.Components;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common.Math;
using WaveEngine.Common.Graphics;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace DBM.Scenes.GamePlay.Entities
{

    public class OneOpponentDetail : BaseDecorator, IHighLight
    {

        #region Fields
        /// <summary>
        /// Horizontal offset shared by the header, the wound counter and both deck labels, so they
        /// line up on one left edge.
        /// </summary>
        private const int LEFT_MARGIN = 8;

        // Boss
        private Boss boss;

        /// <summary>
        /// Receives the current boss (possibly null) through a refresh task each time Refresh runs.
        /// </summary>
        private BossDetailHeaderControl bossHeader;

        // Treasures
        private SpriteAtlasEnum treasuresBackPanelAtlas;
        /// <summary>
        /// Each counter is created once by the constructor helpers and afterwards only has its
        /// Value rewritten by Refresh.
        /// </summary>
        private IconCounterControlEntity soulCounter;
        private IconCounterControlEntity woundCounter;
        private IconCounterControlEntity mageTreasureCounter;
        private IconCounterControlEntity thiefTreasureCounter;
        private IconCounterControlEntity fighterTreasureCounter;
        private IconCounterControlEntity clericTreasureCounter;
        /// <summary>
        /// The hand-size texts are changed through update tasks rather than direct assignment, and
        /// always read as "x" followed by a count.
        /// </summary>
        private UpdatableTextBlock roomCounterTB;
        private UpdatableTextBlock spellCounterTB;
        /// <summary>
        /// Taken from the Glow child; its BorderStyle is the only state the IHighLight methods
        /// change.
        /// </summary>
        private BaseBorderBehavior glowBorderBehavior;

        #endregion

        #region Properties
        public Boss Boss
        {
            get { return this.boss; }
            set
            {
                // The equality check only skips a redundant assignment; Refresh runs either way,
                // so assigning the same boss again still pulls its latest wounds, souls, treasures
                // and hand counts.
                if (this.boss != value)
                {
                    this.boss = value;
                }
                this.Refresh();
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Builds the panel as a 211 by 427 colour panel on the side-panel layer, then anchors it
        /// to the top-right corner, 60 pixels down, with an EdgeAlignmentComponent.
        /// </summary>
        public OneOpponentDetail()
        {
            // Entity creation.
            this.entity = ControlsFactory.CreateColorPanel(0, 0, 211, 427, CustomColors.SidePanelsBackColor,
                CustomLayers.SidePanelLayer, 0.85f);            
            this.entity.AddComponent(new EdgeAlignmentComponent()
            {
                HorizontalAlignment = WaveEngine.Framework.UI.HorizontalAlignment.Right,
                VerticalAlignment = WaveEngine.Framework.UI.VerticalAlignment.Top,
                Margin = new WaveEngine.Framework.UI.Thickness(0, 60, 0, 0)
            });            

            // Header
            this.bossHeader = new BossDetailHeaderControl(LEFT_MARGIN, 16, true);
            // The header sits at (LEFT_MARGIN, 16), above the counter rows that start at y 80.
            this.entity.AddChild(this.bossHeader.Entity);

            // Soul/Woulds counters
            this.CreateSoulWoundCounters();

            // Blue/Purple/Red/Orange Treasures
            this.CreateTreasuresCounters();
            
            // Cards to Hand
            this.CreateHandCounters();

            // Glow
            var glowE =
                new Entity("Glow")
                    .AddComponent(new Transform2D()
                    {
                        LocalY = -12,
                        LocalX = -16,
                        LocalYScale = 0.98f,
                        LocalDrawOrder = -0.006f,
                        Opacity = 0,
                    })
                    .AddComponent(new ChallengerBorderBehavior())
                    .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.3)))
                    .AddComponent(new SpriteAtlasEnum(Atlas.InGameGUI.challenger_panel_selected_red))
                    .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer, AddressMode.LinearClamp));
            // The glow child starts fully transparent, offset (-16, -12) from the panel, with a
            // small negative draw order. Its border behaviour is kept so highlighting can switch
            // its style later.
            this.glowBorderBehavior = glowE.FindComponent<BaseBorderBehavior>(false);
            this.Entity.AddChild(glowE);
        }

        #endregion

        #region Private methods

        private void CreateSoulWoundCounters()
        {
            // Souls
            this.soulCounter = new IconCounterControlEntity(Atlas.InGameGUI.souls_icon, 0, -0.00001f)
            {
                Value = 0
            };
            // Souls at x 70 and wounds at LEFT_MARGIN (8), both at y 80, so the two counters share
            // one row with wounds on the left.
            this.soulCounter.Transform2D.LocalX = 70;
            this.soulCounter.Transform2D.LocalY = 80;
            this.entity.AddChild(this.soulCounter.Entity);

            // Wounds
            this.woundCounter = new IconCounterControlEntity(Atlas.InGameGUI.wound_icon, 0, -0.00001f)
            {
                Value = 0
            };
            this.woundCounter.Transform2D.LocalX = LEFT_MARGIN;
            this.woundCounter.Transform2D.LocalY = 80;
            this.entity.AddChild(this.woundCounter.Entity);
        }

        /// <summary>
        /// Lays the four treasure counters out as a 2 by 2 grid over a background sprite at (4,
        /// 135). Thief and mage form the first row at y 142 (135 + 7), and fighter and cleric form
        /// the second row at y 176 (142 + 34). The left column is at x 13 and the right column at x
        /// 113 (13 + 100).
        /// </summary>
        private void CreateTreasuresCounters()
        {
            // Backgorund of treasure counters
            Entity treasBackE = new Entity("TreasuresBackPanel")
                .AddComponent(new Transform2D()
                {
                    LocalX = 4,
                    LocalY = 135,
                    DrawOrder = -0.000001f
                })
                .AddComponent(new SpriteAtlasEnum(Atlas.InGameGUI.bg_treasures_boss_profile))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer, AddressMode.LinearClamp));
            this.entity.AddChild(treasBackE);            
            Transform2D treasBackTransform = treasBackE.FindComponent<Transform2D>();            
            // The background's SpriteAtlasEnum is kept so Refresh can tint it with the boss's
            // treasure colour, or black when there is no boss.
            this.treasuresBackPanelAtlas = treasBackE.FindComponent<SpriteAtlasEnum>();


            // Thief
            this.thiefTreasureCounter = new IconCounterControlEntity(Atlas.InGameGUI.icon_treasure_thief,null, Atlas.InGameGUI.icon_treasure_thief_empty, 4, -0.00001f) { Value = 0, ElementsMargin = 2 };
            this.thiefTreasureCounter.Transform2D.LocalX = 13;
            // Rows are positioned from the background's LocalY, so moving the background moves the
            // whole grid with it.
            this.thiefTreasureCounter.Transform2D.LocalY = treasBackTransform.LocalY + 7;
            this.entity.AddChild(this.thiefTreasureCounter.Entity);

            // Mage
            this.mageTreasureCounter = new IconCounterControlEntity(Atlas.InGameGUI.icon_treasure_mage, null, Atlas.InGameGUI.icon_treasure_mage_empty, 4, -0.00001f) { Value = 0, ElementsMargin = 2 };
            this.mageTreasureCounter.Transform2D.LocalX = this.thiefTreasureCounter.Transform2D.LocalX + 100;
            this.mageTreasureCounter.Transform2D.LocalY = treasBackTransform.LocalY + 7;
            this.entity.AddChild(this.mageTreasureCounter.Entity);

            // Fighter
            this.fighterTreasureCounter = new IconCounterControlEntity(Atlas.InGameGUI.icon_treasure_fighter,null, Atlas.InGameGUI.icon_treasure_fighter_empty, 4, -0.00001f) { Value = 0, ElementsMargin = 6 };
            this.fighterTreasureCounter.Transform2D.LocalX = 13;
            this.fighterTreasureCounter.Transform2D.LocalY = this.thiefTreasureCounter.Transform2D.LocalY + 34;
            this.entity.AddChild(this.fighterTreasureCounter.Entity);

            // Cleric
            this.clericTreasureCounter = new IconCounterControlEntity(Atlas.InGameGUI.icon_treasure_cleric, null, Atlas.InGameGUI.icon_treasure_cleric_empty, 4, -0.00001f) { Value = 0, ElementsMargin = 2 };
            this.clericTreasureCounter.Transform2D.LocalX = this.fighterTreasureCounter.Transform2D.LocalX + 100;
            // Cleric takes its Y from mage, just as fighter takes its Y from thief, so both
            // second-row counters land at 176.
            this.clericTreasureCounter.Transform2D.LocalY = this.mageTreasureCounter.Transform2D.LocalY + 34;
            this.entity.AddChild(this.clericTreasureCounter.Entity);
        }

        /// <summary>
        /// Builds two label, icon and count groups: room deck with its label at y 229 and spell
        /// deck with its label at y 325. Each icon is centred at x 33 and each count sits at x 74,
        /// both 50 below their label (279 and 375). It also subscribes the handler that fills the
        /// counts once the entity is initialised.
        /// </summary>
        private void CreateHandCounters()
        {
            /* Room Deck */ 
            TextDrawableBlock roomLabel =
                ControlsFactory.CreateArcadepixTB(LEFT_MARGIN, 229, CustomLayers.SidePanelLayer, 0.8f, -0.00001f, false);
            roomLabel.Text = "ROOM DECK";
            Transform2D roomLabelTransform = roomLabel.Entity.FindComponent<Transform2D>(true);
            this.entity.AddChild(roomLabel.Entity);            

            var roomIconE =
                new Entity()
                    .AddComponent(new Transform2D()
                    {
                        LocalX = 33,
                        LocalY = roomLabelTransform.LocalY + 50,
                        Origin = Vector2.Center,
                        LocalDrawOrder = -0.00001f
                    })
                    .AddComponent(new SpriteAtlasEnum(Atlas.InGameGUI.rooms_icon))
                    .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer, AddressMode.LinearClamp));
            this.entity.AddChild(roomIconE);

            // The count text starts empty here; its first "x0" arrives from
            // Entity_EntityInitialized.
            this.roomCounterTB = new UpdatableTextBlock(74, roomLabelTransform.LocalY + 50,
                                                        CustomLayers.SidePanelLayer, -0.00001f, 1, true, Fonts.arcadepix);
            this.entity.AddChild(this.roomCounterTB.Entity);

            /* Spell Deck */
            TextDrawableBlock spellsLabel =
                ControlsFactory.CreateArcadepixTB(LEFT_MARGIN, 325, CustomLayers.SidePanelLayer, 0.8f, -0.00001f, false);
            spellsLabel.Text = "SPELL DECK";
            Transform2D spellLabelTransform = spellsLabel.Entity.FindComponent<Transform2D>(true);
            this.entity.AddChild(spellsLabel.Entity);


            var spellIconE =
                new Entity()
                    .AddComponent(new Transform2D()
                    {
                        LocalX = 33,
                        LocalY = spellLabelTransform.LocalY + 50,
                        Origin = Vector2.Center,
                        LocalDrawOrder = -0.00001f
                    })
                    .AddComponent(new SpriteAtlasEnum(Atlas.InGameGUI.spells_icon))
                    .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer, AddressMode.LinearClamp));
            this.entity.AddChild(spellIconE);

            this.spellCounterTB = new UpdatableTextBlock(74, spellLabelTransform.LocalY + 50,
                                                        CustomLayers.SidePanelLayer, -0.00001f, 1, true, Fonts.arcadepix);
            this.entity.AddChild(this.spellCounterTB.Entity);

            // initialization
            this.entity.EntityInitialized += this.Entity_EntityInitialized;
        }

        /// <summary>
        /// Runs both text updates in parallel, waits for both to finish, and sets each counter to
        /// "x0".
        /// </summary>
        private void Entity_EntityInitialized(object sender, EventArgs e)
        {
            // Fill Room and Spells counters
            TaskFactory.CreateParallelTasks(
                this.entity.Scene,
                this.roomCounterTB.CreateUpdateTask("x0", true),
                this.spellCounterTB.CreateUpdateTask("x0", true)
            ).WaitAll().Run();
        }

        #endregion

        #region Public Methods

        public void Refresh()
        {
            // Started before the null check, so the header is refreshed with whatever boss is
            // current, including null.
            this.bossHeader.CreateRefreshTask(boss).Run();

            if (this.boss != null)
            {
                // The tint comes from the boss and is applied to the treasure background below.
                var currentColor = CustomColors.GetBossTreasureColor(boss);
                this.woundCounter.Value = this.boss.Wounds;
                this.soulCounter.Value = this.boss.Souls;

                // Treasures
                this.treasuresBackPanelAtlas.TintColor = currentColor;
                // Each counter counts its own type in the same sequence. For example, [Mage, Mage,
                // Thief] gives mage 2, thief 1, fighter 0 and cleric 0.
                var collectedTreasures = this.boss.DungeonTreasures();
                this.mageTreasureCounter.Value = collectedTreasures.Count(t => t == CardInfo.TreasureTypes.Mage);
                this.thiefTreasureCounter.Value = collectedTreasures.Count(t => t == CardInfo.TreasureTypes.Thief);
                this.fighterTreasureCounter.Value = collectedTreasures.Count(t => t == CardInfo.TreasureTypes.Fighter);
                this.clericTreasureCounter.Value = collectedTreasures.Count(t => t == CardInfo.TreasureTypes.Cleric);

                // Hand counters
                TaskFactory.CreateParallelTasks(
                    entity.Scene,
                    roomCounterTB.CreateUpdateTask($"x{this.boss.RoomsInHand.Count}", true),
                    spellCounterTB.CreateUpdateTask($"x{this.boss.SpellsInHand.Count}", true)
                ).WaitAll().Run();
            }
            else
            {
                // With no boss, every counter returns to its initial zero, the treasure background
                // turns black and both hand texts show "x0".
                this.woundCounter.Value = 0;
                this.soulCounter.Value = 0;
                this.treasuresBackPanelAtlas.TintColor = Color.Black;
                this.mageTreasureCounter.Value = 0;
                this.thiefTreasureCounter.Value = 0;
                this.fighterTreasureCounter.Value = 0;
                this.clericTreasureCounter.Value = 0;

                // Hand counters
                TaskFactory.CreateParallelTasks(
                    entity.Scene,
                    roomCounterTB.CreateUpdateTask($"x{0}", true),
                    spellCounterTB.CreateUpdateTask($"x{0}", true)
                ).WaitAll().Run();
            }
        }

        #endregion

        #region IHighLight
        public IDictionary<LogicCardBase, Entity> HighLightCards(IEnumerable<LogicCardBase> cards, BorderStyles borderStyle)
        {
            // Holds at most one entry, since this panel shows only one boss.
            var result = new Dictionary<LogicCardBase, Entity>();
            // Matches by UniqueID rather than by reference. Boss must be set first, because each
            // card is compared against Boss.UniqueID.
            if (cards.Any(c => c.UniqueID == this.Boss.UniqueID))
            {
                glowBorderBehavior.BorderStyle = borderStyle;
                // The result maps the boss to the glow entity, so the caller can reach the
                // highlighted visual for that card.
                result.Add(this.Boss, this.glowBorderBehavior.Owner);
            }
            return result;
        }

        /// <summary>
        /// Passing null clears the glow whatever its style. Passing a specific style clears it only
        /// when that style is the one shown, so clearing one kind of highlight leaves another in
        /// place.
        /// </summary>
        public void CleanHighLightCards(BorderStyles? borderStyle)
        {
            if (!borderStyle.HasValue ||
                borderStyle.Value == this.glowBorderBehavior.BorderStyle)
            {
                this.glowBorderBehavior.BorderStyle = BorderStyles.None;
            }
        }

        #endregion

    }
}
