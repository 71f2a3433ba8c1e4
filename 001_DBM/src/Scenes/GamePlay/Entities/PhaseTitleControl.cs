/*
 * Shows a top-centred banner with an icon for the current phase group (build, bait or adventure)
 * and hides it during setup and unlisted phases. Refresh maps a GamePhases value onto one of three
 * icons. A JumpBehavior animates hiding and showing, and the icon is swapped only while the banner
 * is hidden. Calls that repeat the last phase do nothing.
 */
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Components.Graphics2D;
using DBMGameModel.Logic;
using DBM.Scenes.GamePlay.Components;
using DBM.Common.Components;
using DBM.Resources;
using DBM.Common.Layers;
using WaveEngine.Framework.UI;

namespace DBM.Scenes.GamePlay.Entities
{
    public class PhaseTitleControl : BaseDecorator
    {
        #region Fields
        /// <summary>
        /// The last phase passed to Refresh, used to ignore repeated calls with the same phase.
        /// </summary>
        private GameBoard.GamePhases currentGamePhase;

        /// <summary>
        /// Starts hidden (InitHide) and moves upward when it jumps; its IsVisible decides which
        /// branch Refresh takes.
        /// </summary>
        private JumpBehavior visibility;
        private SpriteAtlasEnum phaseIcon;        
        #endregion
        #region Constructor
        public PhaseTitleControl()
        {
            // A 450 by 61 root with a DummyRenderer2D, centred at the top of the screen, that
            // holds the title child.
            this.entity = new Entity("PhaseTitleControl")
                                    .AddComponent(new Transform2D()
                                        {
                                            Rectangle = new RectangleF(0, 0, 450, 61),
                                            LocalDrawOrder = -0.02f
                                        })
                                    .AddComponent(new DummyRenderer2D())
                                    .AddComponent(new EdgeAlignmentComponent()
                                        {
                                            HorizontalAlignment = HorizontalAlignment.Center,
                                            VerticalAlignment = VerticalAlignment.Top
                                        });
            // Shared between the title entity and Refresh: Refresh reads TextureValue to learn
            // which icon is shown and writes the next one.
            this.phaseIcon = new SpriteAtlasEnum(Atlas.InGameGUI.build_phase);
            
            this.visibility = new JumpBehavior()
                                    {
                                        DirectionUp = true,
                                        InitHide = true
                                    };
            // The title sprite draws on the back alpha layer and carries the jump behaviour that
            // shows and hides it.
            var titleEntity = new Entity("PhaseTitle")
                                        .AddComponent(new Transform2D()
                                            {
                                                Origin = new Vector2(0, 0.4f)
                                            })
                                        .AddComponent(phaseIcon)
                                        .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearClamp))
                                        .AddComponent(this.visibility);
            this.entity.AddChild(titleEntity);
        }
        #endregion
        #region Public methods
        public void Refresh(GameBoard.GamePhases gamePhase)
        {
            if (this.currentGamePhase != gamePhase)
            {
                // Read before the switch, so it can be compared with the icon the new phase needs.
                var currentPhase = (Atlas.InGameGUI)this.phaseIcon.TextureValue;
                var nextPhase = Atlas.InGameGUI.build_phase;
                var isNegativePhase = false;
                // Several phases map onto one icon. For example, BuildPhase_a, BuildPhase_b and
                // ExtraBuildPhase all use the build icon, so moving between them changes no
                // picture.
                switch (gamePhase)
                {
                    case GameBoard.GamePhases.BeginningOfTurn:
                    case GameBoard.GamePhases.BuildPhase_a:
                    case GameBoard.GamePhases.BuildPhase_b:
                    case GameBoard.GamePhases.ExtraBuildPhase:
                        nextPhase = Atlas.InGameGUI.build_phase;
                        break;
                    case GameBoard.GamePhases.BaitPhase:
                        nextPhase = Atlas.InGameGUI.bait_phase;
                        break;
                    case GameBoard.GamePhases.AdventurePhase_a:
                    case GameBoard.GamePhases.AdventurePhase_b:
                    case GameBoard.GamePhases.AdventurePhase_c:
                    case GameBoard.GamePhases.EndOfTurnPhase:
                        nextPhase = Atlas.InGameGUI.adventure_phase;
                        break;
                    // Setup_a and any phase not listed hide the banner instead of picking an icon.
                    case GameBoard.GamePhases.Setup_a:
                    default:
                        isNegativePhase = true;
                        break;
                }

                // One of three cases: hide when visible, show with the new icon when hidden, or
                // swap icons when visible and the icon differs.
                if (isNegativePhase)
                {
                    // Ocultar
                    if (this.visibility.IsVisible)
                    {
                        this.visibility.JumpTask(false).Run();
                    }
                }
                else if (!this.visibility.IsVisible)
                {
                    // Mostrar
                    this.phaseIcon.TextureValue = nextPhase;
                    // The texture is set before the jump starts, so the banner appears already
                    // showing the right icon.
                    this.visibility.JumpTask(true).Run();
                }
                else if (!currentPhase.Equals(nextPhase))
                {
                    // OcuItar, Cambiar Mostrar
                    TaskFactory
                        .ContinueWith(
                            TaskFactory.ContinueWith(this.visibility.JumpTask(false),
                                () => this.phaseIcon.TextureValue = nextPhase),
                            this.visibility.JumpTask(true))
                        .Run();
                }
                // Recorded after every branch, including hide, so a later call with the same phase
                // is skipped.
                this.currentGamePhase = gamePhase;
            }            
        }
        #endregion
    }
}
