/*
 * Modal scene that pauses the scene beneath it and shows the beaten boss's name, a winner caption
 * with particles, the enlarged boss portrait with a shine and an OK button. Creating the scene
 * starts the victory sounds. The OK button runs NavigatedBack, which checks the player's total
 * wins against the items that unlock through wins. If one unlocks it is saved and an unlock scene
 * is shown before gameplay is left; otherwise gameplay is left at once.
 */
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using static DBM.Resources.Sprites;
using static DBM.Resources.Audio;
using static DBM.Resources.Atlas;
using DBM.Scenes.MainMenu;
using DBM.Services;
using DBM.Services.AppPurchase;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.Graphics3D;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Extensions.Resources;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using DBM.Common.Components;
using DBM.Scenes.MainMenu.Components;
using System;
using DBM.Storage;
using DBMGameProject.Storage;
using WaveEngine.Framework.UI;
using DBM.Services.Log;
using WaveEngine.Materials;

namespace DBM.Scenes.GamePlay
{
	public class WinnerScene : ModalScene
	{
		/// <summary>
		/// Boss whose name, portrait and victory sound the scene shows.
		/// </summary>
		private DBMGameModel.Logic.Boss boss;
		private CardAssetService cardAssetService;
	
		public WinnerScene(DBMGameModel.Logic.Boss boss)
        {
            this.PauseBaseScene = true;

            this.boss = boss;
        }

		protected override void CreateScene ()
		{
			base.CreateScene ();

			// The field must be set before the sound task runs, because the task's delayed step
			// reads it.
			this.cardAssetService = WaveServices.GetService<CardAssetService> ();

            this.PlayBossVictorySoundTask().Run();

			// Only depth and stencil are cleared, so the colour already drawn by the paused scene
			// stays visible behind this one.
			this.ClearFlags = ClearFlags.DepthAndStencil;

            // This local holds the same service type as the field and is the one used for the boss
            // portrait below.
            CardAssetService cardAssetService = WaveServices.GetService<CardAssetService>();

            Entity backEntity = ControlsFactory.CreateWinnerBackPanel();
            this.EntityManager.Add(backEntity);

			TextDrawableBlock bossNameTB = ControlsFactory.CreateArcadepixTB (0, 0, CustomLayers.BackAlphaLayer,
				2.5f, -0.01f);
			// For example, with a virtual height of 720 the name's top margin is 720 × 0.15 = 108.
			bossNameTB.Margin = new Thickness (0, WaveServices.ViewportManager.VirtualHeight * 0.15f, 0, 0);
			bossNameTB.HorizontalAlignment = WaveEngine.Framework.UI.HorizontalAlignment.Center;
			bossNameTB.TextAlignment = WaveEngine.Components.UI.TextAlignment.Center;
			bossNameTB.Width = WaveServices.ViewportManager.VirtualWidth;
			bossNameTB.Text = boss.UIName;
			this.EntityManager.Add (bossNameTB);

			Entity winnerTxtEntity = new Entity ()
				.AddComponent (new Transform2D () {
                    Origin = Vector2.Center,
                    LocalX = WaveServices.ViewportManager.VirtualWidth * 0.5f,
                    LocalY = WaveServices.ViewportManager.VirtualHeight * 0.23f,
				})
				.AddComponent (new SpriteAtlasEnum (InGameGUI.winner_txt))
				.AddComponent (new SpriteAtlasRenderer (CustomLayers.BackAlphaLayer, AddressMode.LinearClamp));
			this.EntityManager.Add (winnerTxtEntity);

			Entity particlesEntity = new Entity ("Particles")
				.AddComponent (new Transform2D () {
					LocalDrawOrder = 0.5f,
				})
                .AddComponent (ParticlesFactory.CreateBackParticles(Vector3.Zero, 1f));

            // AddComponent returns the entity it was called on, so particlesEntity,
            // particlesParentEntity and particlesRendererEntity all refer to one entity.
            Entity particlesParentEntity = particlesEntity.AddComponent(new ParticlesParentSizeBehavior() { Scale = new Vector2(0.9f) });

            Entity particlesRendererEntity = particlesParentEntity
                .AddComponent(new MaterialsMap(
                    new StandardMaterial()
                    {
                        LayerType = CustomLayers.BackAlphaLayer,
						DiffusePath = ResourceManager.GetResourcePath(DBM.Resources.Sprites.Common.particle_01),
                        LightingEnabled = false
                    }))
                .AddComponent(new WaveEngine.Components.Graphics2D.ParticleSystemRenderer2D());
            // Emission is switched on explicitly after the particle system is set up.
            particlesRendererEntity.FindComponent<WaveEngine.Components.Particles.ParticleSystem2D>(true).Emit = true;

			// As a child of the caption, the particles follow the caption's transform.
			winnerTxtEntity.AddChild (particlesRendererEntity);

			TextureAtlasInfo bossImgInfo = cardAssetService.GetBossCharacterAsset (boss);

            // For example, in a 1280 × 720 virtual viewport the portrait is centred at (640, 432)
            // and drawn at twice its size.
            Entity bossImageEntity = new Entity("boss")
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    LocalX = WaveServices.ViewportManager.VirtualWidth * 0.5f,
					LocalY = WaveServices.ViewportManager.VirtualHeight * 0.6f,
					LocalXScale = 2,
					LocalYScale = 2
                })
                .AddComponent(new SpriteAtlasInfo(bossImgInfo))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearClamp))
                .AddComponent(new CircleOfRotatingRupisBehavior(10, 160, TimeSpan.FromSeconds(1)));

            bossImageEntity.AddChild(new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    LocalDrawOrder = 0.1f,
                })
                .AddComponent(new SpriteAtlasEnum(DBM.Resources.Atlas.Gradients.winner_boss_shine))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearClamp)));

            this.EntityManager.Add(bossImageEntity);

			ButtonBaseEntity okBtn = ControlsFactory.CreateOkButton (360f, 120f);
			this.EntityManager.Add (okBtn);

			// Tapping OK runs the same path as navigating back.
			okBtn.ButtonTap += (object o, EventArgs e) => {
				this.NavigatedBack();
			};
		}

		public override void NavigatedBack ()
		{
			int totalWins = Catalog.GetItem<GameStats> ().TotalWins ();

			AppPurchaseService appPurchaseService = WaveServices.GetService<AppPurchaseService> ();
			bool unlockItemFound = false;

			// Stops at the first item that UnlockFromWins reports as unlocked, so at most one
			// unlock is handled each time this runs and later items are not tried.
			foreach(AppItemInfo appItemInfo in appPurchaseService.LocalMarket.WinsToUnlockItems)
			{
				unlockItemFound = appPurchaseService.UnlockFromWins (appItemInfo, totalWins);

				if(unlockItemFound)
					break;
			}

			if (unlockItemFound) {
				// Changes are saved only when something was unlocked.
				appPurchaseService.SaveChanges ();

				// Leaving gameplay waits for the unlock scene's callback.
				UnlockScene unlockScene = new UnlockScene("CONGRATULATIONS!", "YOU'VE UNLOCKED\r\n  HIDDEN HEROES EXPANSION", 
					Expansions.hh_cover_unlocked, false, (uScene) => {
						GamePlayBaseScene.LeaveGameplayScene ();
					}); 
				this.modalSceneService.ShowModalScene (unlockScene); 
			} else {
				GamePlayBaseScene.LeaveGameplayScene ();
			}
		}

        /// <summary>
		/// Returns a task which plays the boss victory sound. Call the method Run of the task to execute it.
        /// </summary>
        /// <returns>The task. Call the method Run of the returned task to execute it.</returns>
        public ITask PlayBossVictorySoundTask()
        {
			// Plays the player-win sting with a music fade as soon as the combined task runs.
			ITask playPlayerWinSoundTask = TaskFactory.CreateActionTask (this, () => {
				audioService.PlayWithMusicFade (SfxSting.sting_player_win);
			});

			// Waits 0.5 seconds and then plays the boss's own victory sound, so it starts half a
			// second after the sting.
			ITask playBossSpiritSoundTask = 
				TaskFactory.CreateWaitTask(this, TimeSpan.FromSeconds(0.5))
					.ContinueWith(() => {
						Sfx bossVictory = this.cardAssetService.GetBossVictorySound(this.boss);
						audioService.Play(bossVictory, false);
					});

			// Both sound tasks run together, and the returned task finishes when both have
			// finished; nothing plays until Run is called.
			return TaskFactory.CreateEmptyTask (this)
				.ContinueWith (new ITask[]{playPlayerWinSoundTask, playBossSpiritSoundTask})
				.WaitAll ();
        }
	}
}
