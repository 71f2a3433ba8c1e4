/*
 * Builds the game's right-side panel: a divider line, the options button, the opponent details,
 * and the challenger detail with a level-up button. With two players a single OneOpponentDetail is
 * shown. Otherwise there is one collapsed panel per opponent plus a shared expanded view, and a
 * tap on a collapsed panel either asks listeners to switch the visible boss or toggles the
 * expanded view. Selection is set from outside through ChangeOpponentPanelDetail, and
 * RefreshChallengersPanels updates whichever layout was built.
 */
using System;
using System.Collections.Generic;
using DBM.Common;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Extensions;
using DBM.Factories;
using DBM.Resources;
using static DBM.Resources.Atlas;
using DBM.Scenes.GamePlay.Components;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.UI;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using DBM.Common.Components;


namespace DBM.Scenes.GamePlay.Entities
{
    public class TopRightPanelEntity: BaseDecorator
    {
        /// <summary>
        /// Panel width; the divider and the three-player shadow below use the same 211 literal.
        /// </summary>
        public const int WIDTH = 211;
        private ButtonBaseEntity optionsButton;

        private ExpandedOpponentDetail expandedView;
        public OneOpponentDetail OneOpponentDetail;
        public List<CollapsedOpponentDetail> CollapsedOpponentDetailPanels;

        public event EventHandler<DBMGameModel.Logic.Boss> ChangeVisibleBoss;
        public event EventHandler<DBMGameModel.Logic.Boss> ShowChallengerBossDetail;

        public ChallengerDetail ChallengerDetail;

        /// <summary>
        /// Forwards subscriptions to the options button's TouchReleased rather than its TouchTap.
        /// </summary>
        public event EventHandler<GestureEventArgs> OptionsButtonPressed
        {
            add
            {
                optionsButton.TouchGestures.TouchReleased += value;
            }

            remove
            {
                optionsButton.TouchGestures.TouchReleased -= value;
            }
        }

        public ButtonBaseEntity LevelUpBtn;
        /// <summary>
        /// Forwards subscriptions to the level-up button's TouchTap; LevelUpBtn is assigned in the
        /// constructor, which runs before any subscription can happen.
        /// </summary>
        public event EventHandler<GestureEventArgs> LevelUpButtonPressed
        {
            add
            {
                LevelUpBtn.TouchGestures.TouchTap += value;
            }

            remove
            {
                LevelUpBtn.TouchGestures.TouchTap -= value;
            }
        }

        public TopRightPanelEntity(int numberOfPlayers)
        {
            this.entity = new Entity()
                .AddComponent(new Transform2D());

            var vline = ControlsFactory.CreateInGameVerticalLine(WaveEngine.Framework.UI.HorizontalAlignment.Right, CustomLayers.SidePanelLayer, 211, -0.005f);
            this.entity.AddChild(vline);

            this.optionsButton = ControlsFactory.CreateInGameOptionsButton();
            this.entity.AddChild(this.optionsButton.Entity);

            // The layout is fixed at construction: either OneOpponentDetail is created, or
            // expandedView and CollapsedOpponentDetailPanels are, and the other side stays null.
            if (numberOfPlayers == 2)
            {
                this.OneOpponentDetail = new OneOpponentDetail();
                this.entity.AddChild(this.OneOpponentDetail.Entity);
            }
            else
            {
                this.expandedView = new ExpandedOpponentDetail();              
                this.entity.AddChild(this.expandedView.Entity);

                this.CollapsedOpponentDetailPanels = new List<CollapsedOpponentDetail>();
                // One collapsed panel per opponent, indexed from zero: four players give panels 0,
                // 1 and 2.
                for (int i = 0; i < numberOfPlayers - 1; i++)
                {
                    var panel = new CollapsedOpponentDetail(i);
                    panel.TouchTap += CollapsedOpponentDetail_TouchTap;                  
                    this.CollapsedOpponentDetailPanels.Add(panel);
                    this.entity.AddChild(panel.Entity);
                }
                
                // Only the three-player layout gets the background shadow, 211 by 427 and 60 down
                // from the top edge.
                if (numberOfPlayers == 3)
                {
                    var bgShadow = ControlsFactory.CreateColorPanel(0, 0, 211f, 427f, CustomColors.SidePanelsBackColor, CustomLayers.SidePanelLayer, 0.85f, 0f);
                    bgShadow.AddComponent(new EdgeAlignmentComponent { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0, 60, 0, 0) });
                    this.entity.AddChild(bgShadow);
                }
            }

            this.ChallengerDetail = new ChallengerDetail();
            this.entity.AddChild(this.ChallengerDetail.Entity);
            // The level-up background hangs off the challenger detail entity, so its LocalY of 470
            // is relative to that entity, and the button is placed inside it.
            Entity LevelUpBg = new Entity("LevelUpBg")
                .AddComponent(new Transform2D() { LocalY = 470, LocalDrawOrder = -0.00007f })
                .AddComponent(new SpriteAtlasEnum(InGameGUI.bg_levelup_panel))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer));
            ChallengerDetail.Entity.AddChild(LevelUpBg);

            LevelUpBtn = new ButtonBaseEntity(new Vector2(105, 55), CustomLayers.SidePanelLayer,
                                                      InGameGUI.levelup_bt,
                                                      InGameGUI.levelup_bt_pressed,                          
                                                      1f, -0.00001f, 0.3f, false) { StayPressed = false, PressedSfx = null };
            LevelUpBg.AddChild(LevelUpBtn.Entity);
        }

        void CollapsedOpponentDetail_TouchTap(object sender, GestureEventArgs e)
        {
            var sentinel = sender as CollapsedOpponentDetail;
            // Taps are ignored while the panel shows any glow border style other than None.
            if (sentinel.GlowBorderBehavior.BorderStyle == BorderStyles.None)
            {
                // Tapping an unselected panel only raises ChangeVisibleBoss; the panel itself
                // becomes selected only when ChangeOpponentPanelDetail is called.
                if (sentinel.IsSelected == false)
                {
                    if (this.ChangeVisibleBoss != null)
                    {
                        this.ChangeVisibleBoss(this, sentinel.Boss);
                    }
                }
                else
                {
                    var showComponent = this.expandedView.ExpandedOpponentShowComponent;
                    // Tapping the selected panel toggles the expanded view; when it is hidden,
                    // that panel's boss is loaded and refreshed before the view is shown.
                    if (showComponent.IsVisible == false)
                    {
                        this.expandedView.Boss = sentinel.Boss;
                        this.expandedView.Refresh();
                        showComponent.ShowPanel();
                    }
                    else
                    {
                        showComponent.HidePanel();
                    }
                }
            }
        }

        public void RefreshChallengersPanels()
        {
            this.ChallengerDetail.Refresh();

            // A non-null OneOpponentDetail marks the two-player layout.
            if (this.OneOpponentDetail != null)
            {
                this.OneOpponentDetail.Refresh();
            }
            else
            {
                foreach (var collapsedOpponentDetail in this.CollapsedOpponentDetailPanels)
                {
                    collapsedOpponentDetail.Refresh();
                }

                // The expanded view is refreshed only while it is visible; it gets refreshed with
                // its boss when it is next shown.
                if (this.expandedView.ExpandedOpponentShowComponent.IsVisible)
                {
                    this.expandedView.Refresh();
                }
            }
        }

        /// <summary>
        /// Expects the multi-opponent layout, since with two players the collapsed panel list and
        /// the expanded view are never created.
        /// </summary>
        public void ChangeOpponentPanelDetail(DBMGameModel.Logic.Boss opponentBoss)
        {
            foreach (var collapsedOpponentDetail in this.CollapsedOpponentDetailPanels)
            {
                // Every panel whose Boss equals opponentBoss by == is selected and all others are
                // cleared, so a boss absent from the panels leaves none selected.
                collapsedOpponentDetail.IsSelected = collapsedOpponentDetail.Boss == opponentBoss;
            }

            // A visible expanded view switches to the new boss at once; a hidden one picks up a
            // boss on the next tap of a selected panel.
            if (this.expandedView.ExpandedOpponentShowComponent.IsVisible)
            {
                this.expandedView.Boss = opponentBoss;
                this.expandedView.Refresh();
            }
         }
    }
}
