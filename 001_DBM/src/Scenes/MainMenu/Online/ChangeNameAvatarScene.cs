/*
 * Shows a screen for editing the stored player name and avatar, reading from and writing back to
 * the shared GameStats catalog item. The constructor picks up the stats and can seed a random name
 * and avatar. CreateScene builds the labels, the avatar strip and its scroller, and calls
 * InitScene for the text entry and buttons. Start must come after CreateScene, because it hooks
 * the scroller's touches. Stats are written to disk only when OK is pressed with a non-empty name;
 * back and OK both pop this screen off the context stack.
 */
using DBM.Common;
using DBM.Common.Layers;
using DBM.Extensions;
using DBM.Factories;
using DBM.Resources;
using static DBM.Resources.Atlas;
using DBM.Scenes.MainMenu.Components;
using DBM.Scenes.MainMenu.Online.Entities;
using DBMGameProject;
using DBMGameProject.Storage;
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Components;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.UI;
using WaveEngine.Extensions;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.Drawables;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.MainMenu.Online
{
    public class ChangeNameAvatarScene : DBMMenuBaseScene
    {
        /// <summary>
        /// Holds the name being typed; it starts with the stored user name and is read when OK is
        /// tapped.
        /// </summary>
        private TextEntryEntity TextEntryEntity;
        private GameStats gameStats;
        private AvatarScrollComponent avatarScroll;
        /// <summary>
        /// When false, no back button is created, so OK is the only way off this screen.
        /// </summary>
        private bool canGoBack;
        private Entity smallLogo;

        /// <summary>
        /// With setDefaultValues, a random name such as "player_" plus a four-character word and an
        /// avatar index from 0 to 8 are written into the in-memory stats; they reach disk only if
        /// OK saves them.
        /// </summary>
        public ChangeNameAvatarScene(bool canGoBack = true, bool setDefaultValues = false)
        {
            this.canGoBack = canGoBack;
            this.gameStats = Catalog.GetItem<GameStats>();

            if (setDefaultValues)
            {
                this.gameStats.UserName = "player_"+StringFactory.RndWord(4);
                this.gameStats.Avatar = WaveServices.Random.Next(9);
            }
        }        

        protected override void CreateScene()
        {
            base.CreateScene();

            // Registers the GUI layer before any entities are added, so the UI drawn by the later
            // controls has a layer to render on.
            this.RenderManager.RegisterLayer(new GUILayer(this.RenderManager));

            //Scene
            this.InitScene();

            TextDrawableBlock textName = ControlsFactory.CreateArcadepixTB(210, 330, CustomColors.White,null,1.3f);
            textName.Text = "INSERT USERNAME";
            this.EntityManager.Add(textName);

            TextDrawableBlock textAvatar = ControlsFactory.CreateArcadepixTB(210, 540, CustomColors.White,null,1.3f,-0.2f);
            textAvatar.Text = "SELECT AVATAR";
            this.EntityManager.Add(textAvatar);

            // Wide nine-patch panel behind the avatar choices: its X origin of 0.5 and X position
            // at half the virtual width center it, and it is 371 units tall starting at Y 585.
            var avatarEntity = new Entity()
                .AddComponent(new Transform2D() 
                {
                    Position = new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.5f, 585),
                    Rectangle = new RectangleF(0,0,Game.MAX_SCREEN_WIDTH,371),
                    Origin = Vector2.UnitX * 0.5f 
                })
                .AddComponent(new NinePatch(NinePatchs.Navigation.avatars_bg, CustomLayers.BackAlphaLayer))
                .AddComponent(new NinePatchRenderer());
            this.EntityManager.Add(avatarEntity);

            #region AVATARS
            // The scroller starts on the stored avatar, cast from its saved int to the AVATAR
            // enum; the collider and touch gestures let it receive drags and presses.
            var avatarsBase = new Entity()
                .AddComponent(new Transform2D() { DrawOrder = -2f, Position = new Vector2(160, 620) })
                .AddComponent(new AvatarScrollComponent((Resources.Atlas.AVATAR)this.gameStats.Avatar))
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchGestures())
                .AddComponent(new DummyRenderer2D());
            
            this.EntityManager.Add(avatarsBase);
            // Kept so the OK handler can read the chosen avatar and Start can hook its touch
            // events.
            this.avatarScroll = avatarsBase.FindComponent<AvatarScrollComponent>();
            #endregion
        }

        private void InitScene()
        {  
            this.BackgroundColor = Color.Black;
            var nameDefault = this.gameStats.UserName;
            this.TextEntryEntity = new TextEntryEntity(nameDefault, "USERNAME", new Vector2(210, 375), CustomColors.GoldColor);
            this.EntityManager.Add(this.TextEntryEntity);

            var background = ControlsFactory.CreateBackground(Sprites.Common.multiplayer_bg);
            this.EntityManager.Add(background);

            // The full-screen background gets a collider and gestures only so a tap outside the
            // text box can drop keyboard focus.
            background.AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchGestures());

            background.FindComponent<TouchGestures>().TouchPressed += (o, e) =>
            {
                this.TextEntryEntity.IsFocus = false;
            };

            this.smallLogo = ControlsFactory.CreateLogo(false);
            this.EntityManager.Add(this.smallLogo);

            if (this.canGoBack)
            {
                var backButton = ControlsFactory.CreateEmptyBackButton(80, 70);

                backButton.ButtonTap += (s, e) =>
                {
                    WaveServices.ScreenContextManager.Pop();
                };

                this.EntityManager.Add(backButton);
            }

            var okButton = ControlsFactory.CreateOkButton(150, 120);
            
            okButton.ButtonTap += (s, e) =>
            {
                // An empty name leaves the stored name and avatar unchanged and writes nothing,
                // but the screen still closes.
                if (this.TextEntryEntity.Text != string.Empty)
                {
                    // Names longer than 45 characters are cut to 45 before being stored; the
                    // avatar is stored as the enum's int value.
                    this.gameStats.UserName = this.TextEntryEntity.Text.Truncate(45);
                    this.gameStats.Avatar = (int)this.avatarScroll.AvatarEnum;

                    this.gameStats.SaveToDisk();
                }

                WaveServices.ScreenContextManager.Pop();
            };

            this.EntityManager.Add(okButton);
        }

        protected override void Start()
        {
            base.Start();
            // Pressing the avatar strip also takes focus away from the text entry; this relies on
            // avatarScroll having been set in CreateScene.
            avatarScroll.TouchGestures.TouchPressed += (o, e) =>
            {
                this.TextEntryEntity.IsFocus = false;
            };
        }

        /// <summary>
        /// The small logo is removed and rebuilt each time this screen returns to the top of the
        /// stack.
        /// </summary>
        public override void Resume()
        {
            base.Resume();

            this.EntityManager.Remove(this.smallLogo);
            this.smallLogo = ControlsFactory.CreateLogo(false);
            this.EntityManager.Add(this.smallLogo);
        }
    }
}
