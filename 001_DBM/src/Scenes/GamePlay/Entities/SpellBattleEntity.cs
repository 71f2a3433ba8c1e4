/*
 * Builds the hidden spell-battle area: a 900 by 350 touch region with card management, hover,
 * positioning, battle, show and highlight components, plus a progress bar child from
 * ControlsFactory. The same progress bar is passed to SpellBattleComponent and exposed through
 * ProgressBarBehavior, and activateTimeOuts goes to both the factory and that component. Component
 * properties search the entity on each access.
 */
namespace DBM.Scenes.GamePlay.Entities
{
    using WaveEngine.Common.Math;
    using DBM.Factories;
    using DBM.Scenes.GamePlay.Components;
    using System;
    using WaveEngine.Common.Graphics;
    using WaveEngine.Components.Gestures;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Physics2D;
    using WaveEngine.Framework.Services;

    public class SpellBattleEntity : BaseDecorator
    {
        private ProgressBarEntity progressBar;

        public CardManagerComponent CardManagerComponent
        {
            get { return entity.FindComponent<CardManagerComponent>(true); }
        }

        public SpellBattleShowComponent SpellBattleShowComponent
        {
            get { return entity.FindComponent<SpellBattleShowComponent>(true); }
        }

        public SpellBattleComponent SpellBattleComponent
        {
            get { return entity.FindComponent<SpellBattleComponent>(true); }
        }

        public SpellBattleHighLightsComponent SpellBattleHighLightsComponent
        {
            get { return entity.FindComponent<SpellBattleHighLightsComponent>(true); }
        }

        public ProgressBarBehavior ProgressBarBehavior
        {
            get { return this.progressBar.ProgressBarBehavior; }
        }

        public event EventHandler<bool> OnCarouselShowVisibilityChanged
        {
            // Each add or remove looks up SpellBattleShowComponent, so handlers are stored on that
            // component, not on this class.
            add { this.SpellBattleShowComponent.OnCarouselShowVisibilityChanged += value; }
            remove { this.SpellBattleShowComponent.OnCarouselShowVisibilityChanged -= value; }
        }

        public SpellBattleEntity(bool activateTimeOuts)
        {
            this.progressBar = ControlsFactory.CreateSpellBattleProgressBar(activateTimeOuts);

            // FollowBehavior is given an offset of -300 on Y.
            this.progressBar.Entity.AddComponent(
                new Common.Components.FollowBehavior()
                {
                    OffSet = new Vector2(0, -300),
                });

            // The bar starts fully transparent, like the root entity below.
            this.progressBar.Transform2D.Opacity = 0;

            // X is half the virtual width, e.g. 640 for a virtual width of 1280; the entity starts
            // with both IsVisible false and opacity 0.
            this.entity = new Entity("SpellBattleEntity") { IsVisible = false }
                .AddComponent(new Transform2D()
                {
                    Position = new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.5f, 498f),
                    Rectangle = new RectangleF(0, 0, 900, 350),
                    Origin = Vector2.Center,
                    Opacity = 0f,
                })
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchGestures())
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.1f)))
                .AddComponent(new SimpleHoverBehavior())
                .AddComponent(new CardManagerComponent())
                .AddComponent(new SimplePositionComponent())
                .AddComponent(new SpellBattleComponent(this.progressBar, activateTimeOuts))
                .AddComponent(new SpellBattleShowComponent())
                .AddComponent(new SpellBattleHighLightsComponent())
                .AddComponent(new DummyRenderer2D());

            // The progress bar becomes a child of the root only after the root and all its
            // components exist.
            this.entity.AddChild(this.progressBar.Entity);
        }
    }
}
