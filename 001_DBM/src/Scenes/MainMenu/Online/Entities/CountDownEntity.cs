/*
 * Builds a countdown display as one decorated entity. The root has a transform that starts fully
 * transparent, a countdown behavior, a fade behavior and an edge-alignment component. Under it
 * hang two number text blocks and a sandclock icon. Both text blocks and the minimum visibility
 * time are handed to the countdown behavior.
 */
using DBM.Factories;
using DBM.Scenes.GamePlay.Components;
using SpriteAtlasEnum = WaveEngine.Extensions.Components.SpriteAtlasEnum;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Drawables;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;
using System;
using DBM.Resources;
using static DBM.Resources.Atlas;
using WaveEngine.Components.Graphics2D;
using DBM.Common.Components;

namespace DBM.Scenes.MainMenu.Online.Entities
{
    public class CountDownEntity : BaseDecorator
    {
        public CountDownEntity(Vector2 position, Type layerType, TimeSpan? minimumTimeVisibility = null)
        {
            float textScale = 3;
            // Main number text at scale 3 and local draw order 0.1. The copy below uses the shadow
            // color, sits three pixels lower and has draw order 0.2.
            var numberTB = ControlsFactory.CreateArcadepixTB(125, 0, layerType, textScale, localDrawOrder: 0.1f);
            var numberTBS = ControlsFactory.CreateArcadepixTB(125, 3, CustomColors.TextShadow, layerType, textScale, localDrawOrder: 0.2f);
            // When no minimum visibility is given, TimeSpan.MaxValue is passed instead of null.
            var tsmin = minimumTimeVisibility.HasValue ? minimumTimeVisibility.Value : TimeSpan.MaxValue;
            // Opacity starts at 0, so nothing shows until it is raised. The fade runs over 0.3
            // seconds with a cubic ease-in.
            entity = new Entity()
                .AddComponent(new Transform2D() { Position = position, Opacity = 0, })
                .AddComponent(new CountDownBehavior(numberTB, numberTBS, tsmin))
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.3))
                {
                    EasingFunction = new CubicEase()
                    {
                        EasingMode = EasingMode.EaseIn
                    }
                })
                .AddComponent(new EdgeAlignmentComponent(position))
                .AddChild(numberTB.Entity)
                .AddChild(numberTBS.Entity);

            // The icon is offset (30, -13) from the root in local space and drawn on the same
            // layer as the text.
            var icon = new Entity()
                .AddComponent(new Transform2D() { LocalX = 30, LocalY = -13 })
                .AddComponent(new SpriteAtlasEnum(Gradients.sandclock_icon))
                .AddComponent(new SpriteAtlasRenderer(layerType, AddressMode.LinearClamp));
            entity.AddChild(icon);
        }
    }
}
