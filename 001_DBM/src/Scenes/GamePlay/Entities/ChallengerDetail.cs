/*
 * Builds a 211 by 597 side panel, anchored bottom-right, that shows one boss's state: a header
 * control, a wound counter (up to 5), a soul counter (up to 10), one treasure counter per treasure
 * type (up to 5 each) and a hidden glow border. Assigning Boss always calls Refresh. Refresh runs
 * the header's refresh task, then copies wounds, souls and per-type treasure counts into the
 * counters, or zeroes them when there is no boss. The two highlight methods light or clear the
 * glow by setting the style on its border behavior.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBM.Common;
using DBM.Common.Components;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Extensions;
using DBM.Factories;
using DBM.Resources;
using static DBM.Resources.Atlas;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.Behaviors;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using WaveEngine.Extensions;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Components.Gestures;
using DBM.Services;
using DBM.Scenes.GamePlay.Components;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.GamePlay.Entities
{
    /// <summary>
    /// Side panel decorator for a single boss; as an IHighLight it reacts only to cards whose
    /// UniqueID matches that boss.
    /// </summary>
    public class ChallengerDetail : BaseDecorator, IHighLight
    {
        #region Private fields

        /// <summary>
        /// X offset used by the header and every counter. The label text blocks use the literal 8
        /// instead, so changing this value alone moves the counters away from their labels.
        /// </summary>
        private const int LEFT_MARGIN = 8;

        private BossDetailHeaderControl bossHeader;

        private IconCounterControlEntity soulCounter;
        private IconCounterControlEntity woundCounter;
        private IconCounterControlEntity mageTreasureCounter;
        private IconCounterControlEntity thiefTreasureCounter;
        private IconCounterControlEntity fighterTreasureCounter;
        private IconCounterControlEntity clericTreasureCounter;

        /// <summary>
        /// Border behavior on the "Glow" child. HighLightCards sets its BorderStyle and
        /// CleanHighLightCards resets it to None.
        /// </summary>
        private BaseBorderBehavior glowBorderBehavior;

        private DBMGameModel.Logic.Boss boss;

        #endregion Private fields

        #region Properties

        public Boss Boss
        {
            get
            {
                return this.boss;
            }

            // Refresh runs on every assignment, even when the same boss or null is assigned again,
            // so reassigning the current boss redraws the panel.
            set
            {
                if (this.boss != value)
                {
                    this.boss = value;
                }

                this.Refresh();
            }
        }

        #endregion

        #region Class methods

        public ChallengerDetail()
        {
            // Root panel that every other part is added to as a child, so all local positions
            // below are relative to it.
            this.entity = ControlsFactory.CreateColorPanel(0, 0, 211, 597, CustomColors.SidePanelsBackColor, CustomLayers.SidePanelLayer, 0.85f, 0.000f);
            this.entity.AddComponent(new EdgeAlignmentComponent { HorizontalAlignment = WaveEngine.Framework.UI.HorizontalAlignment.Right, VerticalAlignment = WaveEngine.Framework.UI.VerticalAlignment.Bottom });

            //Horizontal separator
            var separator = ControlsFactory.CreateInGameHorizontalLine(
            alignment: WaveEngine.Framework.UI.VerticalAlignment.Stretch,
            layerType: CustomLayers.SidePanelLayer,
            margin: 0f,
            localDrawOrder: -.00007f,
            lineThickness: 1.000f);

            // The separator is moved down to y 15 and squashed vertically to 0.195 of its height.
            Transform2D separatorTr = separator.FindComponent<Transform2D>();
            separatorTr.LocalY = 15f;
            separatorTr.YScale = 0.195f;
            this.entity.AddChild(separator);

            this.bossHeader = new BossDetailHeaderControl(localX: LEFT_MARGIN, localY: 26, localDrawOrder: -0.000001f);
            this.entity.AddChild(this.bossHeader.Entity);

            this.CreateSoulWoundCounters();

            this.CreateTreasuresCounters();

            // The glow starts at opacity 0, 16 units left of the panel. Its
            // ChallengerBorderBehavior is the handle the highlight methods use.
            var glow = new Entity("Glow")
                .AddComponent(new Transform2D()
                    {
                        LocalX = -16,
                        LocalDrawOrder = -.006f,
                        Opacity = 0
                    })
                .AddComponent(new ChallengerBorderBehavior())
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(.3f)))
                .AddComponent(new SpriteAtlasEnum(InGameGUI.challenger_panel_selected_yellow))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer));

            this.glowBorderBehavior = glow.FindComponent<ChallengerBorderBehavior>();
            this.Entity.AddChild(glow);

        }

        /// <summary>
        /// Stacks two labelled rows. The label at y 98 reads WOUNDS and sits above the wound
        /// counter at y 120, which holds up to 5. The label at y 162 reads SOULS and sits above the
        /// soul counter at y 182, which holds up to 10.
        /// </summary>
        private void CreateSoulWoundCounters()
        {
            var soulLabelTB = ControlsFactory.CreateArcadepixTB(8, 98, CustomLayers.SidePanelLayer, 0.8f, localDrawOrder: -0.00001f);
            soulLabelTB.Text = "WOUNDS";
            this.entity.AddChild(soulLabelTB.Entity);
            this.woundCounter = new IconCounterControlEntity(InGameGUI.wound_icon, InGameGUI.wound_icon_empty, maximum: 5, localDrawOrder: -0.00001f)
            {
                Value = 0,
                ElementsMargin = -3,
            };
            this.woundCounter.Transform2D.LocalX = LEFT_MARGIN;
            this.woundCounter.Transform2D.LocalY = 120;
            this.entity.AddChild(this.woundCounter.Entity);

            var woundLabelTB = ControlsFactory.CreateArcadepixTB(8, 162, CustomLayers.SidePanelLayer, 0.8f, localDrawOrder: -0.00001f);
            woundLabelTB.Text = "SOULS";
            this.entity.AddChild(woundLabelTB.Entity);

            this.soulCounter = new IconCounterControlEntity(InGameGUI.souls_icon, InGameGUI.souls_icon_empty, maximum: 10, localDrawOrder: -0.00001f)
            {
                Value = 0,
                ElementsMargin = -6
            };
            this.soulCounter.Transform2D.LocalX = LEFT_MARGIN;
            this.soulCounter.Transform2D.LocalY = 182;
            this.entity.AddChild(this.soulCounter.Entity);

        }

        /// <summary>
        /// Places the four treasure counters under the TREASURES label, 50 apart, each offset from
        /// the label's LocalY. Moving the label therefore moves all four. With the label at 224,
        /// the mage, thief, fighter and cleric rows sit at 254, 304, 354 and 404.
        /// </summary>
        private void CreateTreasuresCounters()
        {
            var treasureLabelTB = ControlsFactory.CreateArcadepixTB(8, 224, CustomLayers.SidePanelLayer, 0.8f, localDrawOrder: -0.00001f);
            treasureLabelTB.Text = "TREASURES";
            var treasureTR = treasureLabelTB.Entity.FindComponent<Transform2D>();
            this.entity.AddChild(treasureLabelTB.Entity);

            this.mageTreasureCounter = new IconCounterControlEntity(
                fillIconValue: InGameGUI.mp_icon_treasure_mage,
                zeroIconValue: null,
                emptyIconValue: InGameGUI.mp_icon_treasure_mage_empty,
                maximum: 5,
                localDrawOrder: -0.00001f)
                {
                    Value = 0,
                    ElementsMargin = 3
                };
            this.mageTreasureCounter.Transform2D.LocalX = LEFT_MARGIN;
            this.mageTreasureCounter.Transform2D.LocalY = treasureTR.LocalY + 30;
            this.entity.AddChild(this.mageTreasureCounter.Entity);

            this.thiefTreasureCounter = new IconCounterControlEntity(
                fillIconValue: InGameGUI.mp_icon_treasure_thief,
                zeroIconValue: null,
                emptyIconValue: InGameGUI.mp_icon_treasure_thief_empty,
                maximum: 5,
                localDrawOrder: -0.00001f)
                {
                    Value = 0,
                    ElementsMargin = 3
                };
            this.thiefTreasureCounter.Transform2D.LocalX = LEFT_MARGIN;
            this.thiefTreasureCounter.Transform2D.LocalY = treasureTR.LocalY + 80;
            this.entity.AddChild(this.thiefTreasureCounter.Entity);

            this.fighterTreasureCounter = new IconCounterControlEntity(
                fillIconValue: InGameGUI.mp_icon_treasure_fighter,
                zeroIconValue: null,
                emptyIconValue: InGameGUI.mp_icon_treasure_fighter_empty,
                maximum: 5,
                localDrawOrder: -0.00001f)
                {
                    Value = 0,
                    ElementsMargin = 3
                };
            this.fighterTreasureCounter.Transform2D.LocalX = LEFT_MARGIN;
            this.fighterTreasureCounter.Transform2D.LocalY = treasureTR.LocalY + 130;
            this.entity.AddChild(this.fighterTreasureCounter.Entity);

            this.clericTreasureCounter = new IconCounterControlEntity(
                fillIconValue: InGameGUI.mp_icon_treasure_cleric,
                zeroIconValue: null,
                emptyIconValue: InGameGUI.mp_icon_treasure_cleric_empty,
                maximum: 5,
                localDrawOrder: -0.00001f)
                {
                    Value = 0,
                    ElementsMargin = 3
                };
            this.clericTreasureCounter.Transform2D.LocalX = LEFT_MARGIN;
            this.clericTreasureCounter.Transform2D.LocalY = treasureTR.LocalY + 180;
            this.entity.AddChild(this.clericTreasureCounter.Entity);

        }

        /// <summary>
        /// Loads end refresh info
        /// </summary>
        public void Refresh()
        {

            // The header task is started before the null check, so the header is handed the boss,
            // or null, on every refresh.
            this.bossHeader.CreateRefreshTask(this.boss).Run();

            if (this.boss != null)
            {
                // DungeonTreasures yields one treasure type per entry, and each counter counts
                // only its own type. For example, Mage, Mage, Cleric gives mage 2, cleric 1, and
                // thief and fighter 0.
                var dungeonTreasures = this.boss.DungeonTreasures(null, null);

                this.woundCounter.Value = this.boss.Wounds;
                this.soulCounter.Value = this.boss.Souls;

                this.mageTreasureCounter.Value = dungeonTreasures.Count(t => t == CardInfo.TreasureTypes.Mage);
                this.thiefTreasureCounter.Value = dungeonTreasures.Count(t => t == CardInfo.TreasureTypes.Thief);
                this.fighterTreasureCounter.Value = dungeonTreasures.Count(t => t == CardInfo.TreasureTypes.Fighter);
                this.clericTreasureCounter.Value = dungeonTreasures.Count(t => t == CardInfo.TreasureTypes.Cleric);
            }
            else
            {
                // With no boss, every counter is reset to 0 instead of keeping the previous boss's
                // values.
                this.woundCounter.Value = 0;
                this.soulCounter.Value = 0;

                this.mageTreasureCounter.Value = 0;
                this.thiefTreasureCounter.Value = 0;
                this.fighterTreasureCounter.Value = 0;
                this.clericTreasureCounter.Value = 0;
            }
        }

        #endregion

        #region IHighLight Methods

        /// <summary>
        /// Returns at most one entry, mapping the boss to the glow entity. It does so only when
        /// some card shares the boss's UniqueID, so matching is by id rather than by reference.
        /// Boss must be set before this is called. When nothing matches, it returns an empty
        /// dictionary and leaves the glow unchanged.
        /// </summary>
        public IDictionary<LogicCardBase, Entity> HighLightCards(IEnumerable<LogicCardBase> cards, BorderStyles borderStyle)
        {
            Dictionary<LogicCardBase, Entity> result = new Dictionary<LogicCardBase, Entity>();
            if (cards.Any(c => c.UniqueID == this.Boss.UniqueID))
            {
                this.glowBorderBehavior.BorderStyle = borderStyle;
                result.Add(this.boss, this.glowBorderBehavior.Owner);
            }

            return result;
        }

        /// <summary>
        /// A null style clears any highlight. A given style clears only when it equals the current
        /// one, so clearing one kind of highlight does not remove a different kind set later.
        /// </summary>
        public void CleanHighLightCards(BorderStyles? borderStyle)
        {
            if (!borderStyle.HasValue || borderStyle.Value == this.glowBorderBehavior.BorderStyle)
            {
                this.glowBorderBehavior.BorderStyle = BorderStyles.None;
            }
        }

        #endregion
    }
}
