/*
 * Builds a timer bar. A root entity starts transparent, fades through a FadeBehavior and may carry
 * a background sprite. A nine-patch child is driven by a ProgressBarBehavior bound to a
 * StopWatchService timer id and bar length. A clock icon hangs under that child, so it moves with
 * the bar. A static counter gives each instance a distinct entity name.
 */
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.Drawables;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using DBM.Resources;
using DBM.Scenes.GamePlay.Components;
using DBM.Services;
using StopWatchService = DBM.Services.StopWatchService;

namespace DBM.Scenes.GamePlay.Entities
{
    public class ProgressBarEntity : BaseDecorator
    {
        #region Fields

        private Entity progressBarChild;

        /// <summary>
        /// Shared by all instances and incremented once per construction, so entity names run
        /// "ProgressBarEntity0", "ProgressBarEntity1", and so on.
        /// </summary>
        private static int instances = 0;
        #endregion
        #region Properties
        /// <summary>
        /// Looked up on each access rather than cached.
        /// </summary>
        public Transform2D Transform2D { get { return this.entity.FindComponent<Transform2D>(true); } }

        /// <summary>
        /// Read from the bar child, not from the root.
        /// </summary>
        public ProgressBarBehavior ProgressBarBehavior { get { return this.progressBarChild.FindComponent<ProgressBarBehavior>(true); } }
        #endregion
        #region Constructor
        /// <summary>
        /// The layer types choose where the background and foreground draw, and the enums choose
        /// their sprites. A null background leaves the root with no sprite or renderer.
        /// </summary>
        public ProgressBarEntity(Vector2 localPosition, float length, StopWatchService.TimerId timerId,
                                    Type backgroundLayerType, Type foregroundLayerType,
                                    Enum background, Enum progress, float localDraworder = -0.1f)
        {
            this.entity = new Entity($"ProgressBarEntity{instances++}")
                                .AddComponent(new Transform2D()
                                    {
                                        Origin = Vector2.Center,
                                        LocalPosition = localPosition,
                                        LocalDrawOrder = localDraworder,
                                        Opacity = 0
                                    })
                                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.3)))
                                .AddComponent(new RectangleCollider2D()
                                    {
                                        DebugLineColor = Color.Red
                                    });

            // Background
            if (background != null)
            {
                // The background sprite and renderer are added only when a background enum is
                // given.
                this.entity
                        .AddComponent(new SpriteAtlasEnum(background))
                        .AddComponent(new SpriteAtlasRenderer(backgroundLayerType, AddressMode.LinearClamp));
            }

            // Progress bar
            this.progressBarChild =
                new Entity("progress")
                    .AddComponent(new Transform2D()
                    {
                        LocalX = -length * 0.5f + 1,
                        Origin = Vector2.UnitY * 0.5f,
                        LocalDrawOrder = -0.00001f
                    })
                    .AddComponent(new NinePatch(progress, foregroundLayerType))
                    .AddComponent(new NinePatchRenderer())
                    .AddComponent(new ProgressBarBehavior(timerId, length));
            // The bar child's origin is on its left-centre and its X is -length/2 + 1, so the bar
            // starts one pixel inside the left end of the centred root. For example, length 200
            // gives LocalX -99.
            this.entity.AddChild(this.progressBarChild);

            // Clock icon to the progress bar
            var timebarClockSprite =
                new Entity("timebar_clock")
                        .AddComponent(new Transform2D()
                        {
                            Origin = Vector2.Center,
                            LocalDrawOrder = -0.00001f,
                            Opacity = 0
                        })
                        .AddComponent(new SpriteAtlasEnum(Atlas.InGameGUI.timebar_clock))
                        .AddComponent(new SpriteAtlasRenderer(foregroundLayerType,
                                                              AddressMode.PointClamp))
                        .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.2)));
            // The clock icon starts transparent with its own 0.2 s fade, and as a child of the bar
            // it is positioned relative to the bar rather than the root.
            this.progressBarChild.AddChild(timebarClockSprite);
        }
        #endregion

    }
}
