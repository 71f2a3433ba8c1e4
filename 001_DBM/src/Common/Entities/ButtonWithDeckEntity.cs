/*
 * A large button that hosts a deck entity together with a title and a description. Pressing turns
 * the title gold and runs the deck's collapse task, and releasing turns the title white and runs
 * its expand task. The deck must carry an OpponentsExpandBehavior, because both state hooks use
 * it.
 */
using System;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Components.UI;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Common.Graphics;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using DBM.Resources;
using DBM.Services;
using DBM.Scenes.MainMenu.Components;
using DBM.Factories;
using DBM.Common.Entities;

namespace DBM.Common.Entities
{
    public class ButtonWithDeckEntity : ButtonBaseEntity
    {
        private OpponentsExpandBehavior ExpandBehavior;
        public TextDrawableBlock Title;

        public ButtonWithDeckEntity(Vector2 position, Entity deck, string textToDisplay, string titleToDisplay)
            : base(position, Layers.CustomLayers.BackAlphaLayer, Atlas.Common.big_button, Atlas.Common.big_button_selected)
        {
            // The behavior is looked up on the deck itself; if it is missing, the first press or
            // release fails.
            this.ExpandBehavior = deck.FindComponent<OpponentsExpandBehavior>();
            this.entity.AddChild(deck);
            // Places the deck 80 units below the button's origin.
            deck.FindComponent<Transform2D>().LocalY = 80;

            //title
            Title = ControlsFactory.CreateArcadepixTB(-305, -170, Layers.CustomLayers.BackAlphaLayer, 1.3f);
            // The title is upper-cased with the invariant culture, so the result does not depend
            // on the device locale.
            Title.Text = titleToDisplay.ToUpperInvariant();
            Title.Width = 490;
            Title.TextAlignment = TextAlignment.Center;
            Title.TextWrapping = true;
            this.entity.AddChild(Title.Entity);

            //description
            var txt = ControlsFactory.CreateBookmanOldStyleTB(-250, -125, Layers.CustomLayers.BackAlphaLayer, 1f);
            txt.Text = textToDisplay;
            txt.Width = 490;
            txt.Height = 85;
            txt.TextAlignment = TextAlignment.Center;
            txt.TextWrapping = true;
            this.entity.AddChild(txt.Entity);
        }

        protected override void SetPressedState()
        {
            base.SetPressedState();
            Title.Foreground = CustomColors.GoldColor;
            Title.Text = Title.Text;    //HACK call settext
            // The task is started and not awaited, so the deck animates while input carries on.
            ExpandBehavior.CollapseTask().Run();
        }

        protected override void SetReleasedState()
        {
            base.SetReleasedState();
            Title.Foreground = CustomColors.White;
            Title.Text = Title.Text;    //HACK call settext
            // Releasing expands the deck again, so it is shown open whenever the button is not
            // pressed.
            ExpandBehavior.ExpandTask().Run();
        }
    }
}
