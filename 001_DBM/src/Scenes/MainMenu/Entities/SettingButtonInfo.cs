using System;
using DBM.Common.Layers;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.UI;
using WaveEngine.Extensions;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.Drawables;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Physics2D;
using DBM.Factories;

namespace DBM.Scenes.MainMenu.Entities
{
    /// <summary>
    /// Component for one setting button that owns two text entities: a normal one that always stays
    /// visible and a highlighted copy that is shown only while selected. Both are built in the
    /// constructor and attached as children of the owner on first initialization.
    /// </summary>
    public class SettingButtonInfo: WaveEngine.Framework.Component
    {
        /// <summary>
        /// Entity that contain text when button isn't selected
        /// </summary>
        private Entity normalText;

        /// <summary>
        /// Entity that contain text when button is selected
        /// </summary>
        private Entity selectedText;

        /// <summary>
        /// Store value that tell is component isn't select
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// Store the text
        /// </summary>
        public string Text;

        /// <summary>
        /// Store the tag of slider
        /// </summary>
        public string Tag;

        /// <summary>
        /// Get and set the isSelect value
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set {
                this.isSelected = value;

                // Only the highlighted entity is toggled; the normal text keeps its visibility
                // whatever the selection state.
                if(value)
                {
                    this.selectedText.IsVisible = true;
                }
                else
                {
                    this.selectedText.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Make a SettingButtonInfo with a tag, a text and a isSelected value
        /// </summary>
        /// <param name="tag">The tag of component</param>
        /// <param name="text">The text of component</param>
        /// <param name="isSelected">The isSelected value of component</param>
        public SettingButtonInfo(string tag, string text, bool isSelected = false)
        {
            this.Tag = tag;
            this.Text = text;

            TextDrawableBlock normalTB = ControlsFactory.CreateArcadepixTB(100, 0, CustomLayers.BackAlphaLayer, 1.4f, -0.1f, false);
            normalTB.Text = text.ToUpperInvariant();
            // Centers the origin of the inner "TextEntity" child so the text lines up with the
            // centered alignment inside the 300 by 100 block.
            normalTB.Entity.FindChild("TextEntity").FindComponent<Transform2D>().Origin = Vector2.Center;
            normalTB.Width = 300;
            normalTB.Height = 100;
            normalTB.TextAlignment = WaveEngine.Components.UI.TextAlignment.Center;
            normalText = normalTB.Entity;


            // The highlight copy is built like the normal block, but it sits 5 units higher, has a
            // draw order of -0.3 instead of -0.1 and passes true as the last factory flag.
            TextDrawableBlock hilightTB = ControlsFactory.CreateArcadepixTB(100, -5, CustomLayers.BackAlphaLayer, 1.4f, -0.3f, true);
            hilightTB.Text = text.ToUpperInvariant();
            hilightTB.Entity.FindChild("TextEntity").FindComponent<Transform2D>().Origin = Vector2.Center;
            hilightTB.Width = 300;
            hilightTB.Height = 100;
            hilightTB.TextAlignment = WaveEngine.Components.UI.TextAlignment.Center;
            selectedText = hilightTB.Entity;

            // The highlighted entity starts hidden unless the button is created selected.
            if (!isSelected)
            {
                selectedText.IsVisible = false;
            }
        }

        /// <summary>
        /// Initialise component (set on Entity params)
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Children are added only on the first initialization, so a repeated Initialize does
            // not attach the same entities twice.
            if (!isInitialized)
            {
                this.Owner.AddChild(this.normalText);
                this.Owner.AddChild(this.selectedText);
            }
        }
    }
}
