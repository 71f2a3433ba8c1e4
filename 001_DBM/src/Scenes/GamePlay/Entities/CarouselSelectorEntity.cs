/*
 * Assembles a hidden card carousel: a root entity with card management, positioning, hover,
 * selection and show components, a continue button child and a text-with-background banner. The
 * same continueButton instance goes to both CarouselSelectorShowComponent and
 * CardSelectorComponent, so both components work on one button. The entity starts with IsVisible
 * false, and CarouselSelectorShowComponent is exposed through a property that searches the entity
 * on each read.
 */
namespace DBM.Scenes.GamePlay.Entities
{
    using WaveEngine.Common.Math;
    using DBM.Common.Components;
    using DBM.Common.Entities;
    using DBM.Common.Layers;
    using static DBM.Resources.Atlas;
    using DBM.Scenes.GamePlay.Components;
    using System;
    using WaveEngine.Components.Gestures;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Physics2D;
    using WaveEngine.Framework.UI;

    public class CarouselSelectorEntity : BaseDecorator
    {
        public CarouselSelectorShowComponent CarouselSelectorShowComponent
        {
            get { return entity.FindComponent<CarouselSelectorShowComponent>(true); }
        }

        /// <summary>
        /// leftOffset becomes the root's LocalX, -90 unless given.
        /// </summary>
        public CarouselSelectorEntity(float leftOffset = -90)
        {
            // Continue/Pass button button
            var continueButton = new ButtonBaseEntity(
                name: "ContinueCarouselButton",
                position: Vector2.Zero,
                layerType: CustomLayers.CarouselLayer,
                backgroundEnum: InGameGUI.continue_button,
                buttonAtlasPressed: InGameGUI.continue_button_pressed,
                localDrawOrder: 0.00001f)
            {
                StayPressed = false,
            };
            // Only the width is set (131); the rectangle's height stays 0.
            continueButton.Transform2D.Rectangle = new RectangleF(0, 0, 131, 0);
            // Shortens this button's fade to 0.2 seconds, after the base entity has created its
            // FadeBehavior.
            continueButton.FadeBehavior.Duration = TimeSpan.FromSeconds(0.2f);
            
            // Placed by right-edge alignment with a 220 right margin and IsGlobalPosition set, on
            // top of the button's Vector2.Zero position.
            continueButton.Entity.AddComponent(new EdgeAlignmentComponent
            {
                IsGlobalPosition = true,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 220, 0),
            });

            // Cards are laid out at 0.7 scale with draw order 0; a selected card grows to 1.2,
            // moves up by 80 (SelectedYOffset -80) and gets draw order -0.001. The root's
            // rectangle is 350 high with zero width. The banner margin starts at -920 × 0.5 =
            // -460, so its 920-wide area is centred horizontally, spanning -460 to 460.
            this.entity = new Entity("CarouselSelectorEntity") { IsVisible = false }
                .AddComponent(new Transform2D
                {
                    LocalX = leftOffset,
                    Rectangle = new RectangleF(0, 0, 0, 350),
                    Origin = Vector2.Center,
                    DrawOrder = -0.02f,
                })
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchGestures())
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.1f)))
                .AddComponent(new CardHoverWithDelayBehavior())
                .AddComponent(new CardManagerComponent())
                .AddComponent(new CardPositionComponent()
                {
                    RelativeWidth = 0.55f,
                    NormalDrawOrder = 0,
                    SelectedDrawOrder = -0.001f,
                    SelectedYOffset = -80,
                    NormalScale = new Vector2(0.7f),
                    SelectedScale = new Vector2(1.2f),
                })
                .AddComponent(new DummyRenderer2D())
                .AddComponent(new AddCarouselCardsBehavior())
                .AddComponent(new CarouselSelectorShowComponent(continueButton))
                .AddComponent(new CardSelectorComponent(continueButton))
                .AddComponent(new TextAndBackgorundComponent(
                    position: new Vector2(100, -280),
                    backgroundSprite: InGameGUI.top_globe,
                    layerType: CustomLayers.CarouselLayer,
                    margin: new RectangleF(-920 * 0.5f, -70, 920, 110)))
                .AddChild(continueButton.Entity);
        }
    }
}
