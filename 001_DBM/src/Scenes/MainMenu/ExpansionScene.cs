/*
 * Lets the player pick expansions and then starts the chosen mode with them. CreateScene builds
 * the background, buttons and a horizontal scroll of the market's expansions. Selection changes
 * make OnlineRoomInfoBehavior refresh the online info label, and Start forces one refresh right
 * away. Tapping OK runs GoToNexScene, which collects the selected decks and then either replaces
 * the screen with a game scene or, for online modes, creates or joins a room and pushes a waiting
 * room. Resume resets the buttons and rebuilds the logo.
 */
using System.Linq;
using DBM.Common;
using DBM.Common.Components;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using static DBM.Resources.Atlas;
using static DBM.Resources.Sprites;
using DBM.Scenes.GamePlay;
using DBM.Scenes.GamePlay.Components;
using DBM.Services.AppPurchase;
using DBM.Services.Online;
using DBMGameModel.Info;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Transitions;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using DBM.Scenes.MainMenu.Online;
using DBM.Scenes.MainMenu;
using DBM.Storage;

namespace DBM.Scenes.MainMenu
{
	public class ExpansionScene : DBMMenuBaseScene
	{
		/// <summary>
		/// Passed on only to the single-player game scene.
		/// </summary>
		private int numberOfPlayers;
		/// <summary>
		/// Decides both the background chosen in InitBaseAssets and the destination chosen in
		/// GoToNexScene.
		/// </summary>
		private NextSceneType nextScene;

		private OnlineService onlineService;

		// Entities
		private Entity smallLogo;
		// Behaviors
		private ExpansionItemsBehavior expansionScrollComponent;
		private OnlineRoomInfoBehavior onlineRoomInfoBehavior;
		private InternetAccessChecker internetChecker;

		private ButtonBaseEntity okButton;
		private ButtonBaseEntity backButton;
		private LabelAndBackground onlineInfo;

		/// <summary>
		/// The services are looked up once here, before CreateScene, and kept for the online
		/// branches of GoToNexScene.
		/// </summary>
		public ExpansionScene(int numberOfPlayers, NextSceneType nextScene)
		{
			this.numberOfPlayers = numberOfPlayers;
			this.nextScene = nextScene;

			this.onlineService = WaveServices.GetService<OnlineService>();
			this.internetChecker = WaveServices.GetService<InternetAccessChecker>();
		}

		protected override void CreateScene()
		{
			base.CreateScene();

			this.InitBaseAssets();

			// Label de sección
			var sectionTitle = new LabelAndBackground(new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.5f, 330f), CustomLayers.BackAlphaLayer, (Gradients)Gradients.bg_txt, 1f, -0.01f)
			{
				Label = CustomColors.GetRTFColorString("select expansions", CustomColors.GoldColor)
			};
			this.EntityManager.Add(sectionTitle);

			// Online information
			this.onlineInfo = new LabelAndBackground(new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.5f, WaveServices.ViewportManager.VirtualHeight * 0.88f), CustomLayers.BackAlphaLayer, (Gradients)Gradients.bg_txt, 1f, -0.01f);
			this.EntityManager.Add(this.onlineInfo.Entity);

			// Volcado de expansiones
			this.expansionScrollComponent = new ExpansionItemsBehavior(WaveServices.GetService<AppPurchaseService>().LocalMarket.Expansions);
			// Given the info label and the expansion list so it can show room information for the
			// current selection.
			this.onlineRoomInfoBehavior = new OnlineRoomInfoBehavior(this.onlineInfo, this.expansionScrollComponent);

			var scrollContainer = new Entity()
				.AddComponent(new Transform2D()
				{
					DrawOrder = -2f,
					Position = new Vector2(220f, 400f)
				})
				.AddComponent(new HorizontalScrollBheavior())
				.AddComponent(this.expansionScrollComponent)
				.AddComponent(this.onlineRoomInfoBehavior)
				.AddComponent(new RectangleCollider2D())
				.AddComponent(new TouchGestures())
				.AddComponent(new DummyRenderer2D());

			this.EntityManager.Add(scrollContainer);

			this.expansionScrollComponent = scrollContainer.FindComponent<ExpansionItemsBehavior>();

			this.expansionScrollComponent.ExpansionSelected += this.UpdateOnlineRooms;

			WaveServices.ScreenContextManager.CurrentContext.Behavior = ScreenContextBehaviors.Modal;
		}

		/// <summary>
		/// Any change in expansion selection forces the room info to refresh.
		/// </summary>
		private void UpdateOnlineRooms(object sender, AppItemInfo e)
		{
			this.onlineRoomInfoBehavior.ForzeUpdate();
		}

		/// <summary>
		/// Resets both buttons' pressed state when this scene comes back to the front.
		/// </summary>
		public override void Resume()
		{
			base.Resume();
			this.backButton.IsPressed = false;
			this.okButton.IsPressed = false;

			this.EntityManager.Remove(this.smallLogo);
			// Recrear el logo porque se tiene que crear otra instancia 
			this.smallLogo = ControlsFactory.CreateLogo(false);
			this.EntityManager.Add(this.smallLogo);
		}

		#region Initialize methods
		private void InitBaseAssets()
		{
			// Fondo
			var backgroundSpriteAtlasItem = DBM.Resources.Sprites.Common.menu_bg;
			// Online modes use the multiplayer background with no torches. The other modes get the
			// menu background plus two torches.
			if (this.nextScene == NextSceneType.OnlinePublic || this.nextScene == NextSceneType.OnlinePrivate)
			{
				backgroundSpriteAtlasItem = DBM.Resources.Sprites.Common.multiplayer_bg;
			}
			else
			{
				// Antorchas
				var torchEntity = ControlsFactory.CreateTorch(true);
				this.EntityManager.Add(torchEntity);

				var torchEntity2 = ControlsFactory.CreateTorch(false);
				this.EntityManager.Add(torchEntity2);
			}

			Entity backgroundEntity = ControlsFactory.CreateBackground(backgroundSpriteAtlasItem, 0f, 0f);
			this.EntityManager.Add(backgroundEntity);

			// Boton de volver atras
			this.backButton = ControlsFactory.CreateBackButton(80f, 70f);
			this.EntityManager.Add(this.backButton);

			// Logo
			this.smallLogo = ControlsFactory.CreateLogo(false);
			this.EntityManager.Add(this.smallLogo);

			// Boton de ok
			this.okButton = ControlsFactory.CreateOkButton(150f, 120f, false);
			this.EntityManager.Add(this.okButton);
			this.okButton.ButtonTap += (o, e) => this.GoToNexScene();

		}

		private void GoToNexScene()
		{
			// Expansoines seleccionadas
			var expList = this.expansionScrollComponent.ExpansionList.Where(i => i.IsSelected).Select(i => i.ItemInfo.Deck);
			switch (this.nextScene)
			{
				case NextSceneType.SinglePlayer:
					var spScreenContext = new ScreenContext("GamePlayScene", new GamePlaySPScene(this.numberOfPlayers, expList));
					// Unlike the online branches, the game scene replaces this context through To
					// rather than being pushed over it.
					WaveServices.ScreenContextManager.To(spScreenContext, true);
					break;
				case NextSceneType.PassAndPlay:
					var papScreenContext = new ScreenContext("GamePlayScene", new GamePlayPaPScene(expList));
					WaveServices.ScreenContextManager.To(papScreenContext, true);
					break;
				case NextSceneType.OnlinePublic:
					// With no connection the tap does nothing here. If the join fails, its result
					// goes into an error message box and the scene stays put.
					if (this.internetChecker.IsConnected())
					{
						var resultPublic = this.onlineService.JoinPublicRoom(expList);
						if (resultPublic == CreateJoinRoomResults.Success)
						{
							var screenContext = new ScreenContext("WaitingRoomScene", new WaitingPublicRoomScene() { Expansions = expList });
							WaveServices.ScreenContextManager.Push(screenContext, new WaveEngine.Components.Transitions.ColorFadeTransition(WaveEngine.Common.Graphics.Color.Black, DBMBaseScene.NormalTransitionsTime));
						}
						else this.modalSceneService.ShowModalScene(MessageBoxScene.GetMessageBoxScene("SOMETHING WENT WRONG", resultPublic));
					}
					break;
				case NextSceneType.OnlinePrivate:
					if (this.internetChecker.IsConnected())
					{
						var result = onlineService.CreatePrivateRoom(expList);
						if (result == CreateJoinRoomResults.Success)
						{
							// The new room's name is handed to the waiting scene as its password.
							string password = onlineService.CurrentRoom.Name;
							var screenContext = new ScreenContext("WaitingRoomScene", new WaitingPrivateRoomScene(password));
							WaveServices.ScreenContextManager.Push(screenContext, new WaveEngine.Components.Transitions.ColorFadeTransition(WaveEngine.Common.Graphics.Color.Black, DBMBaseScene.NormalTransitionsTime));
						}
						else this.modalSceneService.ShowModalScene(MessageBoxScene.GetMessageBoxScene("SOMETHING WENT WRONG", result));
					}
					break;
			}
		}
		#endregion

		protected override void Start()
		{
			base.Start();

			// Null arguments are harmless because UpdateOnlineRooms ignores them, and this call
			// gives the info label its first refresh.
			this.UpdateOnlineRooms(null, null);
		}
	}
}
