/*
 * Assembles a hidden card-carousel entity whose single Entity carries a collider, touch gestures,
 * a 0.1 s fade, delayed hover, card management and card positioning components, plus a dummy
 * renderer. MiddleCarrouselEntity adds the wrapped Entity as a child of its own.
 */
namespace DBM.Scenes.GamePlay.Entities
{
    using System;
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
    using WaveEngine.Framework.Managers;
    using DBM.Common.Layers;

    [DataContract]
    public class CarouselShowEntity:BaseDecorator
    {
        /// <summary>
        /// leftOffset becomes LocalX relative to the parent; the default -20 places the carousel 20
        /// units left of the parent's origin.
        /// </summary>
        public CarouselShowEntity(float leftOffset = -20)
        {


            // The rectangle is 0 wide and 350 tall with a centred origin; the card layout below
            // scales a selected card from 0.7 to 1.2 and shifts it -80 in Y.
            this.entity = new Entity("CarouselShowEntity") { IsVisible = false }
                .AddComponent(
                    new Transform2D()
                    {
                        LocalX = leftOffset,
                        Rectangle = new WaveEngine.Common.Math.RectangleF(0,0,0,350),
                        Origin = WaveEngine.Common.Math.Vector2.Center,
                        DrawOrder = -0.02f
                    })
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchGestures())
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.1)))
                .AddComponent(new CardHoverWithDelayBehavior())
                .AddComponent(new CardManagerComponent())
                .AddComponent(new CardPositionComponent()
                {
                    //this relative width means that if there are two or more cards the card render area
                    //will be 0.6*the width of the entityin virtual units
                    RelativeWidth = 0.6f,
                    NormalDrawOrder = 0,
                    SelectedDrawOrder = -0.001f,
                    SelectedYOffset = -80,
                    NormalScale = new Vector2(0.7f),
                    SelectedScale = new Vector2(1.2f),
                })
                .AddComponent(new DummyRenderer2D())
                .AddComponent(new AddCarouselCardsBehavior())
                .AddComponent(new CarouselShowComponent());

        }
    }
}
