/*
 * Builds a 974 by 113 nine-patch box at the given position. It shows a fixed "ROOM CODE:" label
 * and, to its right, the supplied code in gold. Both text blocks are children of the box, so their
 * offsets are relative to it and they move with it.
 */
using DBM.Factories;
using DBM.Resources;
using static DBM.Resources.NinePatchs;
using WaveEngine.Common.Math;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.Drawables;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using DBM.Common.Layers;

namespace DBM.Scenes.MainMenu.Online.Entities
{
    public class RoomCodeEntity : BaseDecorator
    {
        public RoomCodeEntity(string code, Vector2 position)
        {
            entity = new Entity()
              .AddComponent(new Transform2D() { Position = position, Rectangle = new RectangleF(0, 0, 974, 113) })
              .AddComponent(new NinePatch(NinePatchs.Navigation.code_area_inact, CustomLayers.BackAlphaLayer))
              .AddComponent(new NinePatchRenderer());

            var roomCodeTitle = ControlsFactory.CreateArcadepixTB(50, 40, CustomColors.White, null, 1.3f, -0.1f);
            roomCodeTitle.Width = 200;
            roomCodeTitle.Text = "ROOM CODE:";
            entity.AddChild(roomCodeTitle.Entity);
          
            // The code is placed at x 325, past the title. It is drawn at scale 1.8 against the
            // title's 1.3, so it stands out as the main value.
            var roomCodeTB = ControlsFactory.CreateArcadepixTB(325, 30, CustomColors.GoldColor, null, 1.8f, -0.1f);
            roomCodeTB.Width = 200;
            roomCodeTB.Text = code;
            entity.AddChild(roomCodeTB.Entity);
        }
    }
}
