/*
 * Wraps a single row of a player list: one parent entity carrying an avatar sprite and three text
 * blocks for name, wins and defeats. The constructor lays the children out at fixed local X
 * offsets with empty text, and Refresh fills them in. The row is gold for the room owner and white
 * otherwise.
 */
using System;
using DBM.Common.Layers;
using DBM.Factories;
using static DBM.Resources.Atlas;
using DBM.Resources;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace DBM.Scenes.MainMenu.Online
{
    public class OnlinePlayerInfoEntity : BaseDecorator
    {
        /// <summary>
        /// Last avatar value handed to Refresh; it starts null, so the first call with a non-null
        /// value sets the texture.
        /// </summary>
        private Enum avatarPath;

        private Entity Avatar;
        private TextDrawableBlock Username;
        private TextDrawableBlock Wins;
        private TextDrawableBlock Defeats;

        /// <summary>
        /// Exposed so the owner can place the row; it is the transform of the wrapping entity.
        /// </summary>
        public Transform2D Transform2D;

        public OnlinePlayerInfoEntity()
        {
            // Only a transform is given to the root; all visible parts are children, so moving the
            // root moves the whole row.
            this.entity = new Entity()
                .AddComponent(new Transform2D());

            this.Transform2D = entity.FindComponent<Transform2D>();

            // Avatar
            this.Avatar = new Entity()
                .AddComponent(new Transform2D()
                {
                    LocalDrawOrder = -0.2f,
                    LocalScale = new Vector2(0.45f)
                })
                .AddComponent(new SpriteAtlasEnum(AVATAR_GUI.avatar_none))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearClamp));

            this.entity.AddChild(this.Avatar);
            
            // Username
            this.Username = ControlsFactory.CreateArcadepixTB(170, 40, Resources.CustomColors.White,null,1.3f);
            // Name column starts at X 170 and is 400 wide, ending at 570 before the wins column at
            // 630.
            this.Username.Width = 400;
            this.Username.Text = string.Empty;
            this.entity.AddChild(this.Username.Entity);

            // Wins
            this.Wins = ControlsFactory.CreateArcadepixTB(630, 40, Resources.CustomColors.White, null, 1.3f);
            // Wins and defeats columns are 160 wide and centered, starting at X 630 and 860.
            this.Wins.Width = 160;
            this.Wins.TextAlignment = WaveEngine.Components.UI.TextAlignment.Center;
            this.Wins.Text = string.Empty;
            this.entity.AddChild(this.Wins.Entity);

            // Defeats
            this.Defeats = ControlsFactory.CreateArcadepixTB(860, 40, Resources.CustomColors.White, null,1.3f);
            this.Defeats.Width = 160;
            this.Defeats.TextAlignment = WaveEngine.Components.UI.TextAlignment.Center;
            this.Defeats.Text = string.Empty;
            this.entity.AddChild(this.Defeats.Entity);
        }

        /// <summary>
        /// Updates the colour first, then sets the counts with ToString, so 3 wins shows as "3".
        /// </summary>
        public void Refresh(Enum avatarPath, string username, int wins, int defeats, bool isOwner)
        {
            Color color = isOwner ? CustomColors.GoldColor : CustomColors.White;

            this.Username.Foreground = color;
            this.Defeats.Foreground = color;
            this.Wins.Foreground = color;

            this.Username.Text = username;
            this.Wins.Text = wins.ToString();
            this.Defeats.Text = defeats.ToString();

            // The sprite texture is reassigned only when the passed value compares unequal to the
            // cached one, and the cache is updated along with it.
            if (this.avatarPath != avatarPath)
            {
                this.avatarPath = avatarPath;

                this.Avatar.FindComponent<SpriteAtlasEnum>().TextureValue = this.avatarPath;
            }
        }
    }
}
