/*
 * Builds the middle carousel area: a full-width, 400-tall entity centred horizontally at Y 498
 * that holds a CarouselShowEntity, a CarouselSelectorEntity and a countdown. A touch outside the
 * area hides the slide show when it is visible. The countdown shows only when ShowCountDown is
 * true and either carousel part is visible, both of which are read from
 * MiddleCarouselShowComponent.
 */
namespace DBM.Scenes.GamePlay.Entities
{
    using System.Runtime.Serialization;
    using DBM.Scenes.GamePlay.Components;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Framework.Physics2D;
    using WaveEngine.Components.Gestures;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.UI;
    using WaveEngine.Framework.Services;
    using WaveEngine.Common;
    using WaveEngine.Common.Math;
    using DBM.Scenes.MainMenu.Online.Entities;
    using DBM.Common.Components;
    using DBM.Common.Layers;

    [DataContract]
    public class MiddleCarrouselEntity : BaseDecorator
    {
        public CarouselSelectorEntity CardSelector { get; set; }

        public MiddleCarouselShowComponent ShowHideComponent  {
            get
            {
                return this.entity.FindComponent<MiddleCarouselShowComponent>();
            }
        }

        /// <summary>
        /// Read by the countdown's visibility predicate each time it is evaluated; false hides the
        /// countdown whatever the carousel state.
        /// </summary>
        public bool ShowCountDown { get; set; }

        public MiddleCarrouselEntity(Vector2 position)
        {
            // X and width come from the viewport's virtual width; with a width of 1280, X is 640
            // and the rectangle is 1280 wide.
            this.entity = new Entity("MiddleCarrouselEntity")
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    Position =new Vector2(WaveServices.ViewportManager.VirtualWidth*0.5f,498),
                    DrawOrder = -0.01f,
                    Rectangle = new RectangleF(0,0,WaveServices.ViewportManager.VirtualWidth,400)
                    
                })
                .AddComponent(new DummyRenderer2D())
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchOutBehavior())
                .AddComponent(new MiddleCarouselAnimationBehavior())
                .AddComponent(new MiddleCarouselShowComponent());

            CarouselShowEntity cse = new CarouselShowEntity();
            // The show keeps its default -20 offset; the selector uses -90.
            this.CardSelector = new CarouselSelectorEntity(-90);

            
            this.entity.AddChild(cse.Entity);
            this.entity.AddChild(this.CardSelector.Entity);
            this.entity.FindComponent<TouchOutBehavior>().TouchOutDetected += (sender, touchPosition) =>
            {
                if (this.ShowHideComponent.IsCarouselShowVisible)
                {
                    this.ShowHideComponent.HideSlideShow();
                }
            };

            CountDownEntity cd = new CountDownEntity(new Vector2(0,220),CustomLayers.CarouselLayer);
            this.entity.AddChild(cd.Entity);

            var eac = cd.Entity.FindComponent<EdgeAlignmentComponent>();
            // The countdown, placed at (0, 220), is aligned left and centred vertically with a
            // -540 left margin.
            eac.Margin=new WaveEngine.Framework.UI.Thickness(-540,0,0,0);
            eac.HorizontalAlignment = WaveEngine.Framework.UI.HorizontalAlignment.Left;
            eac.VerticalAlignment = WaveEngine.Framework.UI.VerticalAlignment.Center;

            cd.Entity.FindComponent<CountDownBehavior>().ExternalVisibilityPredicate=() =>
                { return ShowCountDown && (this.ShowHideComponent.IsCarouselSelectorVisible || this.ShowHideComponent.IsCarouselShowVisible); };
        }
    }
}
