/*
 * Screen with on/off switches for music, sound and legendary mode, plus a three-way game speed
 * choice. The GameSettings and GameStats are taken from the Catalog when the scene is constructed.
 * Each row calls CreateLabel first, which moves currentY down, and then places its button at that
 * same Y, so a label must be created before its button. Every choice is written to gameSettings
 * and applied at once, but saved only in NavigatedBack. Opened from gameplay, the screen is an
 * overlay; otherwise it draws the full menu background.
 */
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.UI;
using WaveEngine.Extensions;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using DBM.Common;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using DBM.Scenes.GamePlay;
using DBM.Scenes.MainMenu.Entities;
using DBMGameProject.Storage;

namespace DBM.Scenes.MainMenu
{
    public class SettingsScene : ModalScene
    {
        private const float TEXT_LEFT_OFFSET = 50f;
        private const float Y_SEPARATION = 120f;
        private GameSettings gameSettings;
        private GameStats stats;

        /// <summary>
        /// Starts one step above the first row because CreateLabel adds Y_SEPARATION before use.
        /// The rows land at 360, 480, 600 and 720.
        /// </summary>
        private float currentY = 240f;
        private float buttonsXOfsset = 520f;
        private bool fromGamePlay;

        private Entity smallLogo;

        public SettingsScene(bool fromGamePlay)
        {
            this.gameSettings = Catalog.GetItem<GameSettings>();
            this.stats = Catalog.GetItem<GameStats>();
            this.fromGamePlay = fromGamePlay;
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            //back button            
            ButtonBaseEntity btnBack;
            // From gameplay only depth is cleared, so the game shows behind, and the back button
            // moves to (260, 90). The menu version draws its own background at (80, 70).
            if (this.fromGamePlay)
            {
                this.ClearFlags = ClearFlags.Depth;

                // Back button
                btnBack = ControlsFactory.CreateEmptyBackButton(260f, 90f, -0.1f);
            }
            else
            {
                //logo and torches
                Entity background = ControlsFactory.CreateBackground(Sprites.Common.menu_bg, 0f, 0f);
                this.EntityManager.Add(background);

                this.smallLogo = ControlsFactory.CreateLogo(false);
                this.EntityManager.Add(this.smallLogo);

                var torch = ControlsFactory.CreateTorch(true);
                this.EntityManager.Add(torch);

                var torch2 = ControlsFactory.CreateTorch(false);
                this.EntityManager.Add(torch2);

                // Back button
                btnBack = ControlsFactory.CreateEmptyBackButton(80f, 70f, -0.1f);
            }
            btnBack.ButtonTap += (o, e) =>
            {
                this.NavigatedBack();
            };
            this.EntityManager.Add(btnBack);

            //music label
            TextDrawableBlock labelmusic = this.CreateLabel("music");
            this.EntityManager.Add(labelmusic);

            SettingButtonDecorator musicBtn = new SettingButtonDecorator("music", new Vector2(this.buttonsXOfsset, this.currentY),
                new string[] { "on", "off" });
            this.EntityManager.Add(musicBtn);

            // Option 0 is "on" and 1 is "off". Any volume above zero shows as on.
            musicBtn.SetSelected(this.gameSettings.MusicVolume > 0 ? 0 : 1);
            musicBtn.OptionSelected += (object o, int i) =>
                {
                    // Maps index to volume: i = 0 gives 1 and i = 1 gives 0. Choosing on always
                    // sets full volume, not the earlier level.
                    this.gameSettings.MusicVolume = 1 - i;
                    this.gameSettings.ApplySettings();
                };

            //sound label
            TextDrawableBlock labelgame = this.CreateLabel("sound");
            this.EntityManager.Add(labelgame);

            SettingButtonDecorator soundsBtn = new SettingButtonDecorator("sounds", new Vector2(this.buttonsXOfsset, this.currentY),
                new string[] { "on", "off" });
            this.EntityManager.Add(soundsBtn);

            soundsBtn.SetSelected(this.gameSettings.SoundVolume > 0 ? 0 : 1);
            soundsBtn.OptionSelected += (object o, int i) =>
            {
                this.gameSettings.SoundVolume = 1 - i;
                this.gameSettings.ApplySettings();
            };

            TextDrawableBlock labelGameSpeed = this.CreateLabel("game speed");
            this.EntityManager.Add(labelGameSpeed);

            SettingButtonDecorator gameSpeedBtn = new SettingButtonDecorator("gameSpeed", new Vector2(this.buttonsXOfsset, this.currentY),
                new string[] { "slow", "normal", "fast" });
            this.EntityManager.Add(gameSpeedBtn);

            // The speed value is used directly as the option index. SpeedEnum values 0, 1 and 2
            // must line up with "slow", "normal" and "fast".
            gameSpeedBtn.SetSelected((int)this.gameSettings.GameSpeed);
            gameSpeedBtn.OptionSelected += (object o, int i) =>
            {
                this.gameSettings.GameSpeed = (SpeedEnum)i;
                this.gameSettings.ApplySettings();
            };

            // The legendary row appears only in the menu version and only when the stats mark the
            // player as a backer. Otherwise it is left out.
            if (!fromGamePlay && this.stats.IsBacker)
            {
                //legendary
                TextDrawableBlock labelLegendary = this.CreateLabel("legendary mode");
                this.EntityManager.Add(labelLegendary);

                SettingButtonDecorator legendaryBtn = new SettingButtonDecorator("legendary", new Vector2(this.buttonsXOfsset, this.currentY),
                    new string[] { "on", "off" });
                this.EntityManager.Add(legendaryBtn);

                legendaryBtn.SetSelected(this.gameSettings.LegendaryEnabled ? 0 : 1);
                legendaryBtn.OptionSelected += (object o, int i) =>
                {
                    // Index 0 ("on") enables the mode and any other index disables it.
                    this.gameSettings.LegendaryEnabled = i == 0;
                    this.gameSettings.ApplySettings();
                };
            }
        }

        /// <summary>
        /// Moves currentY down by one row and returns a 300 by 100 label centred on that row. For
        /// example, the first call moves currentY from 240 to 360 and draws the text at y = 345.
        /// </summary>
        private TextDrawableBlock CreateLabel(string label)
        {
            this.currentY += SettingsScene.Y_SEPARATION;
            TextDrawableBlock labelMusic = ControlsFactory.CreateArcadepix2TB(
                SettingsScene.TEXT_LEFT_OFFSET,
                this.currentY - 15f,
                CustomColors.White, 1.4f, -0.1f);
            labelMusic.Text = label.ToUpperInvariant();
            // Centring the origin of the inner text entity, together with centre alignment, places
            // the text in the middle of the block.
            labelMusic.Entity.FindChild("TextEntity").FindComponent<Transform2D>().Origin = Vector2.Center;
            labelMusic.Width = 300f;
            labelMusic.Height = 100f;
            labelMusic.TextAlignment = TextAlignment.Center;
            return labelMusic;
        }

        public override void Resume()
        {
            base.Resume();
            // Swaps the logo for a new instance and points the field at the new one.
            this.EntityManager.Remove(this.smallLogo);
            smallLogo = ControlsFactory.CreateLogo(false);
            this.EntityManager.Add(smallLogo);
        }

        public override void NavigatedBack()
        {
            // Saving happens before either kind of exit, so changes already applied are kept
            // whether the scene closes or pops.
            this.gameSettings.SaveChanges();
            if (this.fromGamePlay)
                this.CloseScene();
            else
                WaveServices.ScreenContextManager.Pop(true);
        }
    }
}
