/*
 * Builds a horizontally centred nine-patch panel that lists up to four online players with WINS
 * and DEFEATS columns, then refreshes it from player data. The constructor creates the panel, a
 * title text block exposed through Title, two fixed column headers and four OnlinePlayerInfoEntity
 * rows kept in userList. UpdatePanel later fills the rows in order from a player list and marks
 * rows without a matching entry as waiting. Headers and rows hang off a child entity shifted left
 * by half the panel width, so their local X counts from the panel's left edge.
 */
using DBM.Extensions;
using DBM.Factories;
using DBM.Resources;
using static DBM.Resources.Atlas;
using static DBM.Resources.NinePatchs;
using DBM.Services.Online;
using DBMGameProject.Storage;
using WaveEngine.Common.Math;
using WaveEngine.Components;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.Drawables;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;
using DBM.Common.Layers;
using WaveEngine.Framework.Services;
using System;
using System.Collections.Generic;

namespace DBM.Scenes.MainMenu.Online.Entities
{
    public class OnlinePanelEntity : BaseDecorator
    {
        public string Title
        {
            get => titleTB.Text;
            set => titleTB.Text = value;
        }

        /// <summary>
        /// Holds exactly four rows after construction. UpdatePanel indexes it 0 to 3 by position.
        /// </summary>
        private List<OnlinePlayerInfoEntity> userList;
        private TextDrawableBlock titleTB;
        public OnlinePanelEntity()
        {
            // Origin X of 0.5 with a 1140-wide rectangle centres the panel on half the virtual
            // width.
            entity = new Entity()
                .AddComponent(new Transform2D()
                {
                    X = WaveServices.ViewportManager.VirtualWidth * 0.5f,
                    Y = 300,
                    Origin = Vector2.UnitX * 0.5f,
                    Rectangle = new WaveEngine.Common.Math.RectangleF(0, 0, 1140, 604)
                })
                .AddComponent(new NinePatch(NinePatchs.Navigation.searching_bg, CustomLayers.BackAlphaLayer))
                .AddComponent(new NinePatchRenderer());

            // The -570 shift is half of the 1140 panel width. This turns the panel's centre into
            // the zero point for the child layout.
            var menuEntity = new Entity().AddComponent(new Transform2D() { LocalX = -570});
            entity.AddChild(menuEntity);
            titleTB = ControlsFactory.CreateArcadepixTB(30, 30, CustomColors.White, null, 1.3f, -0.1f);
            titleTB.Width = 200;
            menuEntity.AddChild(titleTB.Entity);

            var labelWin = ControlsFactory.CreateArcadepixTB(800, 40, CustomColors.White,null, 1, -0.1f);
            labelWin.Width = 200;
            labelWin.Text = "WINS";
            menuEntity.AddChild(labelWin.Entity);
            var labelDefeats = ControlsFactory.CreateArcadepixTB(980, 40, CustomColors.White, null, 1, -0.1f);
            labelDefeats.Width = 200;
            labelDefeats.Text = "DEFEATS";
            menuEntity.AddChild(labelDefeats.Entity);

            // Row i sits at LocalY 94 + 127*i, plus 4 for every row after the first, giving 94,
            // 225, 352 and 479.
            float init_x = 20, init_y = 94;
            float distX = 127, distY = 4;

            userList = new List<OnlinePlayerInfoEntity>();
            for (int i = 0; i < 4; i++)
            {
                var user = new OnlinePlayerInfoEntity();
                userList.Add(user);
                menuEntity.AddChild(user.Entity);
                user.Transform2D.LocalX = init_x;
                user.Transform2D.LocalY = init_y + i * distX + (i != 0 ? distY : 0);
            }
        }

        /// <summary>
        /// Row i shows userInfoList[i], and entries past the fourth are ignored. With two players,
        /// rows 0 and 1 get data, while rows 2 and 3 show "WAITING..." with no avatar and zero
        /// scores. A null list throws on Count.
        /// </summary>
        public void UpdatePanel(List<OnlinePlayerInfo> userInfoList)
        {
            var settings = Catalog.GetItem<GameSettings>();
            for (int i = 0; i < 4; i++)
            {
                var info = userList[i];
                if (i < userInfoList.Count)
                {
                    var onlineUser = userInfoList[i];
                    string userName = (onlineUser.UserName ?? "Unknonw").Truncate(25);
                    // The cast to Enum lets the null-coalescing fall back to avatar_none when no
                    // avatar is set. Missing wins, defeats and backer flag likewise default to 0,
                    // 0 and false.
                    Enum userEntity = (Enum)onlineUser.Avatar ?? AVATAR_GUI.avatar_none;
                    int wins = onlineUser.Wins ?? 0;
                    int defeats = onlineUser.Defeats ?? 0;
                    bool isBacker = onlineUser.IsBacker ?? false;
                    info.Refresh(userEntity, userName, wins, defeats,isBacker);
                }
                else
                {
                    info.Refresh(AVATAR_GUI.avatar_none, "WAITING...", 0, 0, false);
                }
            }
        }
    }
}
