/*
 * Shows the defeat modal over gameplay and plays the losing sting with a music fade. When a
 * winning boss is given, it adds the winner panel, the boss's UI name, the winner caption sprite
 * and a particle effect attached to that caption. With no winner it uses the plain back panel
 * instead. Both layouts then add the "...YOU LOSE!" label, the tombstone sprite and an OK button.
 * Both OK and back navigation leave the gameplay scene instead of just closing the modal.
 */
namespace DBM.Scenes.GamePlay
{
    using System;
    using DBM.Common;
    using DBM.Common.Entities;
    using DBM.Common.Layers;
    using DBM.Factories;
    using DBM.Resources;
    using static DBM.Resources.Audio;
    using static DBM.Resources.Sprites;
    using DBM.Scenes.MainMenu;
    using DBM.Services;
    using DBM.Services.Log;
    using DBMGameModel.Logic;
    using DBMGameProject.Storage;
    using WaveEngine.Common.Graphics;
    using WaveEngine.Common.Math;
    using WaveEngine.Components.Graphics2D;
    using WaveEngine.Components.Graphics3D;
    using WaveEngine.Components.Particles;
    using WaveEngine.Components.Transitions;
    using WaveEngine.Components.UI;
    using WaveEngine.Extensions;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Extensions.Components;
    using WaveEngine.Extensions.Resources;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Managers;
    using WaveEngine.Framework.Services;
    using WaveEngine.Framework.Sound;
    using WaveEngine.Framework.UI;
    using WaveEngine.Materials;

    public class LoseScene : ModalScene
    {
        /// <summary>
        /// Boss that won; may be null, which switches to the plain layout.
        /// </summary>
        readonly Boss winner;

        public LoseScene(Boss winner)
        {
            this.winner = winner;
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            // Only depth and stencil are cleared, not color, so what is already drawn underneath
            // stays visible behind this modal.
            this.ClearFlags = ClearFlags.DepthAndStencil;

            this.audioService.PlayWithMusicFade(SfxSting.sting_player_lose);

            if (winner != null)
            {
                var backImage = ControlsFactory.CreateWinnerBackPanel();
                this.EntityManager.Add(backImage);

                // The name sits 15% of the virtual height down and spans the full virtual width so
                // centering works; for example, a 720-high virtual view gives a top margin of 108.
                var loserNameTB = ControlsFactory.CreateArcadepixTB(0f, 0f, CustomLayers.BackAlphaLayer, 2.5f);
                loserNameTB.Margin = new Thickness(0, WaveServices.ViewportManager.VirtualHeight * 0.15f, 0, 0);
                loserNameTB.HorizontalAlignment = HorizontalAlignment.Center;
                loserNameTB.TextAlignment = TextAlignment.Center;
                loserNameTB.Width = WaveServices.ViewportManager.VirtualWidth;
                loserNameTB.Text = winner.UIName;
                this.EntityManager.Add(loserNameTB);

                // Centered at half the width and 23% of the height down, just below the boss name.
                var vicText = new Entity()
                          .AddComponent(new Transform2D { Origin = Vector2.Center, LocalX = WaveServices.ViewportManager.VirtualWidth * 0.5f, LocalY = WaveServices.ViewportManager.VirtualHeight * 0.23f })
                          .AddComponent(new SpriteAtlasEnum(Atlas.InGameGUI.winner_txt))
                          .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointClampAll));
                this.EntityManager.Add(vicText);

                // The particle entity draws at order 0.5 and is added as a child of the caption
                // sprite instead of to the entity manager.
                var backParticles = new Entity("Particles")
                                        .AddComponent(new Transform2D { LocalDrawOrder = 0.5f })
                                        .AddComponent(ParticlesFactory.CreateBackParticles(Vector3.Zero));

                var particles = backParticles.AddComponent(new ParticlesParentSizeBehavior { Scale = new Vector2(0.9f) });
                var particlesEntity = particles.AddComponent(new MaterialsMap(new StandardMaterial { LayerType = CustomLayers.BackAlphaLayer, DiffusePath = ResourceManager.GetResourcePath(Sprites.Common.particle_01), LightingEnabled = false }))
                                        .AddComponent(new ParticleSystemRenderer2D());

                // Emission is switched on explicitly once the material and renderer are attached.
                particlesEntity.FindComponent<ParticleSystem2D>().Emit = true;

                vicText.AddChild(particlesEntity);
            }
            else
            {
                var backImage = ControlsFactory.CreateBackPanel();
                this.EntityManager.Add(backImage);
            }

            // Label
            var mainText = new LabelAndBackground(new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.5f, WaveServices.ViewportManager.VirtualHeight * 0.445f), CustomLayers.BackAlphaLayer, localDrawOrder: -0.01f, scale: 1.8f)
            {
                Label = "...YOU LOSE!"
            };

            // The label is centered at 44.5% of the height with a slightly negative draw order and
            // a scale of 1.8, and it is added in both layouts.
            this.EntityManager.Add(mainText);

                // The tombstone sits right of center, at 68% of the width and 43% of the height,
                // at a scale of 1.5.
                var midImage = new Entity("rip")
                                    .AddComponent(new Transform2D { Origin = Vector2.Center, LocalX = WaveServices.ViewportManager.VirtualWidth * 0.68f, LocalY = WaveServices.ViewportManager.VirtualHeight * 0.43f, LocalXScale = 1.5f, LocalYScale = 1.5f })
                                    .AddComponent(new SpriteAtlasEnum(Atlas.InGameGUI.bosses_tombstone))
                                    .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointClampAll));
                this.EntityManager.Add(midImage);

            var okButton = ControlsFactory.CreateOkButton(360f, 120f);
            this.EntityManager.Add(okButton);
            // The tap goes through NavigatedBack, so the OK button and back navigation share one
            // path.
            okButton.ButtonTap += (object o, EventArgs e) =>
            {
                this.NavigatedBack();
            };
        }

        public override void NavigatedBack()
        {
            // Calls neither CloseScene nor the base method, because leaving this modal means
            // leaving gameplay as a whole.
            GamePlayBaseScene.LeaveGameplayScene();
        }
    }
}
