/*
 * Shows a loading screen with a centered background, a banner and an animated indicator, and asks
 * the purchase service to connect to the market. Start then runs a background task that loads the
 * heavy card assets and all sounds, initializes IntroScene and replaces this context with it
 * through a black fade. Pressing back on this screen exits the application.
 */
using System;
using DBM.Common;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using DBM.Scenes.GamePlay.Components;
using DBM.Services;
using DBM.Services.AppPurchase;
using DBM.Services.Log;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.Transitions;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.MainMenu
{
    public class LoadingScene : DBMBaseScene
    {
        protected override void CreateScene()
        {
            base.CreateScene();

            this.BackgroundColor = CustomColors.LoadingBg;

            LogService.Instance.LogInfo(LogCategory.UI, "Loading Screen");

            // With the origin at the center and the position at half the virtual size, the
            // background stays centered whatever the virtual resolution.
            var background = new Entity()
                .AddComponent(new Transform2D
                {
                    Origin = Vector2.Center,
                    X = WaveServices.ViewportManager.VirtualWidth * 0.5f,
                    Y = WaveServices.ViewportManager.VirtualHeight * 0.5f,
                })
                .AddComponent(new SpriteEnum(Sprites.Loading.loading_bg))
                .AddComponent(new SpriteRenderer(CustomLayers.BackgroundLayer));

            this.EntityManager.Add(background);

            // The banner and the indicator share a height of 80% of the virtual height; the banner
            // sits at x 830 and the indicator at x 600.
            var loadingBanner = new Entity()
            .AddComponent(new Transform2D
            {
                Origin = Vector2.Center,
                X = 830f,
                Y = WaveServices.ViewportManager.VirtualHeight * 0.8f
            })
            .AddComponent(new SpriteAtlasEnum(Atlas.Loading.loading))
            .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer));
            this.EntityManager.Add(loadingBanner);

            var rupisLoadingEntity = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    Position = new Vector2(600, WaveServices.ViewportManager.VirtualHeight * 0.8f)
                })
                .AddComponent(new RupisLoadingBehavior(3, TimeSpan.FromSeconds(0.5f)));

            this.EntityManager.Add(rupisLoadingEntity);

            // Try reconnect to Play store if it is posible
            WaveServices.GetService<AppPurchaseService>().ConnectToMarket(false, true);
        }

        protected override void Start()
        {
            base.Start();

            WaveServices.TaskScheduler.CreateTask(() =>
                {
                    CardAssetService cardAssetService = WaveServices.GetService<CardAssetService>();
                    AudioService audioService = WaveServices.GetService<AudioService>();
                    // Card assets and sounds are loaded before IntroScene is created, so the intro
                    // and the menu that follows find them already loaded.
                    cardAssetService.LoadHeavyAssets();
                    //AUDIO
                    audioService.LoadAllSounds();

                    // Pass to the next scene
                    Scene nextScene = new IntroScene();
                    nextScene.Initialize(WaveServices.GraphicsDevice);
                    ScreenContext screenContext = new ScreenContext(nextScene);
                    // To replaces the current context instead of pushing onto it, so this loading
                    // scene is not kept underneath the intro.
                    WaveServices.ScreenContextManager.To(screenContext, new ColorFadeTransition(Color.Black, NormalTransitionsTime));
                });
        }

        public override void NavigatedBack()
        {
            base.NavigatedBack();

            //Quits the game
            WaveServices.Platform.Exit();
        }
    }
}
