/*
 * Builds a side-panel header with a boss icon, the boss name and a subtitle, and produces tasks
 * that refresh them. The constructor creates a root entity with three children: the icon, which
 * carries a half-second fade behavior, and two UpdatableTextBlocks. CreateRefreshTask reads the
 * boss inside the delegate it hands to TaskFactory. It swaps the icon only when the boss's
 * IsBacker state changes, and runs that swap in parallel with both text updates, finishing when
 * all three finish. goldBossIconActive is the only state kept between refreshes.
 */
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Extensions;
using DBM.Resources;
using DBM.Services;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.GamePlay.Entities
{
    public class BossDetailHeaderControl : BaseDecorator
    {
        /// <summary>
        /// Shared by every instance and incremented on each construction, so each root entity gets
        /// a distinct name: BossDetailHeaderControl0, then BossDetailHeaderControl1, and so on.
        /// </summary>
        private static int instances;

        /// <summary>
        /// Starts false, which matches the boss_icon sprite set in the constructor, so a first
        /// refresh with a non-backer boss does not fade the icon.
        /// </summary>
        private bool goldBossIconActive;

        private CardInfoService cardInfoService;

        private UpdatableTextBlock bossNameTB;

        private UpdatableTextBlock bossSubtitleTB;

        private Entity treasureIcon;

        public BossDetailHeaderControl(float localX, float localY, bool textWrapping = true, float localDrawOrder = -1E-05f)
        {
            this.cardInfoService = WaveServices.GetService<CardInfoService>();
            this.entity = (new Entity(string.Concat("BossDetailHeaderControl", BossDetailHeaderControl.instances++))).AddComponent(new Transform2D() {
                LocalX = localX,
                LocalY = localY
            });
            this.treasureIcon = (new Entity()).AddComponent(new Transform2D() {
                LocalX = -9f,
                LocalY = -13f,
                LocalDrawOrder = localDrawOrder
            }).AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.5))).AddComponent(new SpriteAtlasEnum(Atlas.InGameGUI.boss_icon)).AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer, AddressMode.LinearClamp));
            this.entity.AddChild(this.treasureIcon);
            this.bossNameTB = new UpdatableTextBlock(44f, 2f, CustomLayers.SidePanelLayer, -1E-06f, 0.9f, true, Fonts.arcadepix);
            this.entity.AddChild(this.bossNameTB.Entity);
            this.bossSubtitleTB = new UpdatableTextBlock(44f, 26f, CustomLayers.SidePanelLayer, -1E-06f, 0.55f, false, Fonts.arcadepix);
            this.bossSubtitleTB.TextBlock.Width = 200f;
            // The subtitle is limited to a width of 200; whether it wraps is up to the caller,
            // with true as the default.
            this.bossSubtitleTB.TextBlock.TextWrapping = textWrapping;
            this.entity.AddChild(this.bossSubtitleTB.Entity);
        }

        public ITask CreateRefreshTask(Boss boss)
        {
            return TaskFactory.CreateTask(this.entity.Scene, () => {
                string bossName = string.Empty;
                string bossSubtitle = string.Empty;
                // Stands in for the icon step when no swap is needed, so the parallel set below
                // always holds three tasks.
                ITask task = TaskFactory.CreateEmptyTask(this.entity.Scene);
                // A null boss leaves both strings empty, which clears the texts, and it also
                // counts as not a backer.
                if (boss != null)
                {
                    BossInfo bossInfo = this.cardInfoService.GetCardInfo<BossInfo>(boss);
                    // Truncate is given 10 for the name and 25 for the subtitle, with a "..."
                    // suffix; the name is upper-cased only when it is handed to its text block
                    // below.
                    bossName = StringExtensions.Truncate(boss.UIName, 10, "...", false);
                    bossSubtitle = StringExtensions.Truncate(bossInfo.Subtitle, 25, "...", false);
                }
                bool isBacker = boss != null && boss.IsBacker;
                if (this.goldBossIconActive != isBacker)
                {
                    this.goldBossIconActive = isBacker;
                    FadeBehavior fadeBehavior = this.treasureIcon.FindComponent<FadeBehavior>(true);
                    Enum bossIcon = this.goldBossIconActive ? (Enum)Atlas.Gradients.boss_icon_legend : (Enum)Atlas.InGameGUI.boss_icon;
                    // Fades the icon out, swaps the SpriteAtlasEnum component and refreshes the
                    // entity's dependencies, then fades back in, so the sprite changes only while
                    // the icon is faded out.
                    task = TaskFactory.ContinueWith(TaskFactory.ContinueWith(fadeBehavior.CreateFadeOutTask(), () => {
                        this.treasureIcon.RemoveComponent<SpriteAtlasEnum>();
                        this.treasureIcon.AddComponent(new SpriteAtlasEnum(bossIcon));
                        this.treasureIcon.RefreshDependencies();
                    }), fadeBehavior.CreateFadeInTask());
                }
                return TaskFactory.CreateParallelTasks(this.entity.Scene, new ITask[] { task, this.bossNameTB.CreateUpdateTask(bossName.ToUpperInvariant(), true, null), this.bossSubtitleTB.CreateUpdateTask(bossSubtitle, true, null) }).WaitAll();
            });
        }
    }
}
