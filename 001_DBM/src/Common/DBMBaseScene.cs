/*
 * Base scenes for the game. On creation the scene sets the 2D camera's depth range and fetches the
 * audio and modal-scene services. It then replaces all render layers with a background layer
 * followed by an alpha layer, and gameplay scenes may call RegisterGameplayLayers to add nine more
 * after those. GetPosition reads the current pointer in virtual-screen coordinates, but returns
 * the zero vector while a modal scene is shown. The menu subclass makes back navigation pop the
 * screen context and can open an unlock scene as a modal.
 */
using System;
using System.Linq;
using WaveEngine.Extensions;
using WaveEngine.Framework.Graphics;
using WaveEngine.Common.Math;
using DBM.Resources;
using DBM.Scenes.MainMenu;
using WaveEngine.Components.Animation;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Components.Graphics2D;
using DBM.Common.Entities;
using WaveEngine.Framework;
using WaveEngine.Extensions.ITasks;
using DBM.Services;
using WaveEngine.Framework.Services;
using WaveEngine.Components.Gestures;
using DBM.Scenes;
using DBM.Common.Layers;

namespace DBM.Common
{
    public class DBMBaseScene : BaseScene
    {
        public static readonly TimeSpan ModalTransitionsTime = TimeSpan.FromSeconds(0.2f);
        public static readonly TimeSpan NormalTransitionsTime = TimeSpan.FromSeconds(1);

        protected AudioService audioService;
        protected ModalSceneService modalSceneService;

        /// <summary>
        /// A field of view of zero counts as off. Setting true uses 45 degrees in radians (about
        /// 0.785), and setting false restores 0.
        /// </summary>
        public bool IsFieldOfViewActive
        {
            get { return camera2D.FieldOfView != 0.0f; }
            set { camera2D.FieldOfView = value ? MathHelper.ToRadians(45) : .0f; }
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            // A near plane of -100 and a far plane of 100 give a 200-unit depth range around zero.
            var depth = 100;
            camera2D.NearPlane = -depth;
            camera2D.FarPlane = depth;

            // The services are resolved here, so members that use audioService or
            // modalSceneService, such as GetPosition, need CreateScene to have run first.
            audioService = WaveServices.GetService<AudioService>();
            modalSceneService = WaveServices.GetService<ModalSceneService>();

            // Clearing first lets the index counter start at 0, so the background layer gets index
            // 0 and the alpha layer gets index 1.
            RenderManager.RemoveAllLayers();
            var layerIdx = 0;
            RenderManager.RegisterLayer(layerIdx++, new BackgroundLayer(RenderManager));
            RenderManager.RegisterLayer(layerIdx++, new WaveEngine.Framework.Graphics.AlphaLayer(RenderManager));
        }

        public virtual void NavigatedBack() { }

        protected void RegisterGameplayLayers()
        {
            // Indices start at the current layer count, so these layers come after the existing
            // ones. After CreateScene the count is 2, which puts the additive layer at index 2 and
            // TopCardsLayer at index 10.
            var layerOffset = RenderManager.Layers.Count();
            RenderManager.RegisterLayer(layerOffset++, new WaveEngine.Framework.Graphics.AdditiveLayer(RenderManager));
            RenderManager.RegisterLayer(layerOffset++, new DungeonTopScissorLayer(RenderManager));
            RenderManager.RegisterLayer(layerOffset++, new DungeonBottomScissorLayer(RenderManager));
            RenderManager.RegisterLayer(layerOffset++, new AdventureTimeBarLayer(RenderManager));
            RenderManager.RegisterLayer(layerOffset++, new SpellBattleLayer(RenderManager));
            RenderManager.RegisterLayer(layerOffset++, new SpellBattlerTimeBarLayer(RenderManager));
            RenderManager.RegisterLayer(layerOffset++, new CarouselLayer(RenderManager));
            RenderManager.RegisterLayer(layerOffset++, new SidePanelLayer(RenderManager));
            RenderManager.RegisterLayer(layerOffset++, new TopCardsLayer(RenderManager));
        }

        public Vector2 GetPosition()
        {
            Vector2 position = new Vector2();
            // While a modal scene is open, the method returns (0,0) without reading input.
            if (modalSceneService.CurrentModalScene != null) return position;

            // The first touch takes priority, and the mouse is read only when no touch is down.
            if (WaveServices.Input.TouchPanelState.Count > 0)
            {
                position = WaveServices.Input.TouchPanelState[0].Position;
            }
            else
            {
                position = new Vector2(WaveServices.Input.MouseState.X, WaveServices.Input.MouseState.Y);
            }
            // Maps the raw screen position into the viewport's virtual coordinates in place
            // through the ref argument.
            WaveServices.ViewportManager.RecoverPosition(ref position);
            return position;
        }

        public bool InputEnable()
        {
            // True when a mouse is connected or at least one touch is active.
            return WaveServices.Input.MouseState.IsConnected || WaveServices.Input.TouchPanelState.Count > 0;
        }
    }

    public class DBMMenuBaseScene : DBMBaseScene
    {
        public override void NavigatedBack()
        {
            base.NavigatedBack();
            // Pops the current screen context with enterNewContext set.
            WaveServices.ScreenContextManager.Pop(enterNewContext: true);
        }

        public void ShowFullGameUnlockScene()
        {
            //load scene
            var unlockScene = new Scenes.MainMenu.UnlockScene("FULL GAME NEEDED!",
                                                             "Purchase the full version to unlock this functionality!",
                                                             Atlas.Expansions.fg_cover_unlocked,
                                                             true);
            // The unlock scene is shown through modalSceneService, so GetPosition returns zero
            // while it is up.
            modalSceneService.ShowModalScene(unlockScene);
        }
    }
}
