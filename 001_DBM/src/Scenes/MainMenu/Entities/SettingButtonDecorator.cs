/*
 * Builds a horizontal segmented selector: a nine-patch bar that grows 204 units per option, one
 * SettingButtonInfo child per option, and a bullet sprite that marks the chosen option.
 * GetNearestButton maps a press to an option, raising OptionSelected and playing a sound. Only
 * after that does the press handler move the bullet and update every option's IsSelected flag.
 * SetSelected does the same marking from code without the event or the sound, and GetSelected
 * reads the flags back.
 */
using DBM.Common.Layers;
using DBM.Resources;
using static DBM.Resources.Audio;
using static DBM.Resources.NinePatchs;
using DBM.Services;
using System;
using System.Collections.Generic;
using WaveEngine.Adapter;
using WaveEngine.Common;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.UI;
using WaveEngine.Extensions;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.Drawables;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.Sound;

namespace DBM.Scenes.MainMenu.Entities
{
    public class SettingButtonDecorator : BaseDecorator
    {
        private List<Entity> buttons;

        private string tag;

        /// <summary>
        /// Each option takes this much width, and its centre is taken as half of it to the right of
        /// the option's origin.
        /// </summary>
        private const float WIDTH_PER_BUTTON = 204;

        private Entity bulletButton;

        private AudioService audioService;

        public event EventHandler<int> OptionSelected;

        public SettingButtonDecorator(string tag, Vector2 position, string[] values)
        {
            audioService = WaveServices.GetService<AudioService>();
            buttons = new List<Entity>();
            this.tag = tag;

            // The bar starts 0 wide and 97 high. AddButon widens it per option, and the
            // left-centre origin makes it grow rightward from position.
            this.entity = new Entity()
                .AddComponent(new Transform2D()
                    {
                        Origin = new Vector2(0, 0.5f),
                        Position = position,
                        Rectangle = new RectangleF(0, 0, 0f, 97)
                    })
                .AddComponent(new NinePatch(Navigation.settings_text_bg, CustomLayers.BackAlphaLayer))
                .AddComponent(new NinePatchRenderer())
                .AddComponent(new TouchGestures())
                .AddComponent(new RectangleCollider2D());

            this.entity.FindComponent<TouchGestures>().TouchPressed += SettingButtonDecorator_TouchPressed;

            bulletButton = new Entity()
                .AddComponent(new Transform2D()
                {
                    LocalY = -5,
                    Origin = new Vector2(0, 0.5f),
                    LocalDrawOrder = -0.2f,
                })
                .AddComponent(new SpriteAtlasEnum(DBM.Resources.Atlas.Common.settings_bt))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearWrap));

            entity.AddChild(bulletButton);

            foreach (var option in values)
            {
                AddButon(option);
            }
        }

        void SettingButtonDecorator_TouchPressed(object sender, GestureEventArgs e)
        {
            var component = GetNearestButton(e.GestureSample.Position);

            if (component != null)
            {
                bulletButton.FindComponent<Transform2D>().LocalX = component.FindComponent<Transform2D>().LocalX;

                foreach (var button in this.buttons)
                {
                    // Selection is matched by entity Name; every option is updated, and only the
                    // hit one ends up selected.
                    button.FindComponent<SettingButtonInfo>().IsSelected = button.Name == component.Name;
                }
            }
        }

        public void AddButon(string text)
        {
            Transform2D bghRectangle = this.entity.FindComponent<Transform2D>();

            // Each option is placed at the bar's current width, so options sit at LocalX 0, 204,
            // 408, and so on; the first option added starts selected.
            Entity button = new Entity()
                        .AddComponent(new Transform2D()
                        {
                            Origin = Vector2.UnitY * 0.5f,
                            LocalPosition = new Vector2(bghRectangle.Rectangle.Width, 0),
                        })
                        .AddComponent(new SettingButtonInfo(text, text, buttons.Count == 0));

            buttons.Add(button);

            this.entity.AddChild(button);

            // Widening after placement is what makes the next option land to the right of this
            // one.
            bghRectangle.Rectangle.Width += WIDTH_PER_BUTTON;
        }

        private Entity GetNearestButton(Vector2 position)
        {
            Entity selectedEntity = null;
            for (int i = 0; i < buttons.Count; i++)
            {
                var button = buttons[i];

                // The centre is the option's world position plus 102 units to the right, which is
                // its middle given the left-centre origin.
                Vector2 center = button.FindComponent<Transform2D>().Position + new Vector2(WIDTH_PER_BUTTON / 2, 0);

                var distance = System.Math.Abs(Vector2.Distance(position, center));

                // A press within 102 units of a centre, in straight-line distance so vertical
                // offset counts too, picks that option. For example, a press 300 units right of
                // the bar start lands 6 from the second option's centre. A miss returns null and
                // nothing changes.
                if (distance < WIDTH_PER_BUTTON / 2)
                {
                    selectedEntity = button;
                    if (OptionSelected!=null)
                    OptionSelected(this, i);

                    // Flags are updated only after this method returns, so GetSelected still gives
                    // the previous index here. The sound therefore plays only on a real change,
                    // and OptionSelected handlers also see the old selection.
                    if (GetSelected() != i)
                        audioService.Play(Sfx.ui_button_select);
                    break;
                }
            }
            return selectedEntity;
        }

        /// <summary>
        /// Marks the option at position and moves the bullet to it without raising OptionSelected;
        /// an out-of-range position clears every option.
        /// </summary>
        public void SetSelected(int position)
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                var button = buttons[i];

                if (i != position)
                {
                    button.FindComponent<SettingButtonInfo>().IsSelected = false;
                }
                else
                {
                    bulletButton.FindComponent<Transform2D>().LocalX = button.FindComponent<Transform2D>().LocalX;
                    button.FindComponent<SettingButtonInfo>().IsSelected = true;
                }
            }
        }

        public int GetSelected()
        {
            // Returns -1 when no option is flagged.
            return buttons.FindIndex(b => b.FindComponent<SettingButtonInfo>().IsSelected);
        }
    }
}
