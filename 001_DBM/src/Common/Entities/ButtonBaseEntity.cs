/*
 * A pressable button built on a label-and-background entity. It adds a rectangle collider and
 * touch gestures to the background and swaps the background sprite between its normal and pressed
 * atlas entries. The touch handlers share the static CurrentPressedEntity so that only one button
 * owns a press at a time. Pressing claims it, moving keeps the pressed look in step with whether
 * the pointer is over the collider, and releasing fires ButtonTap and then LostFocus before
 * clearing the claim. Subclasses extend SetPressedState and SetReleasedState for extra visuals,
 * and fading in or out also enables or disables input.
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
using static DBM.Resources.Audio;
using DBM.Resources;
using DBM.Services;
using DBM.Scenes.MainMenu.Components;
using DBM.Factories;
using DBM.Common.Entities;

namespace DBM.Common.Entities
{
    public class ButtonBaseEntity : LabelAndBackground
    {
        /// <summary>
        /// When false, a touch still claims CurrentPressedEntity, but no pressed state, tap or
        /// focus event follows.
        /// </summary>
        public bool IsEnable { get; set; }

        public bool ShowHover
        {
            get { return handMouseOverBehavior.IsActive; }
            set { handMouseOverBehavior.IsActive = value; }
        }

        private bool isPressed;

        /// <summary>
        /// The state hooks run only on a real change, so setting the same value twice plays no
        /// second sound. The field is written after the hook, so a hook still sees the old
        /// isPressed.
        /// </summary>
        public bool IsPressed
        {
            get { return isPressed; }
            set
            {
                if (value != isPressed)
                {
                    if (value)
                    {
                        SetPressedState();
                    }
                    else
                    {
                        SetReleasedState();
                    }
                }
                isPressed = value;
            }
        }

        /// <summary>
        /// The constructor sets this to true, which leaves the button showing pressed after a tap
        /// unless it is set false.
        /// </summary>
        public bool StayPressed { get; set; }
        /// <summary>
        /// Null means no sound; the constructor sets ui_button_select.
        /// </summary>
        public Sfx? PressedSfx { get; set; }

        /// <summary>
        /// Shared by all buttons, this holds the entity of the button whose press is in progress,
        /// or null.
        /// </summary>
        public static Entity CurrentPressedEntity;
        public RectangleCollider2D RectangleCollider2D { get; private set; }
        public TouchGestures TouchGestures;
        public MovementBehavior MovementBehavior { get; private set; }

        //---------------------------------------------
        //            VARIABLES
        //---------------------------------------------

        private Enum buttonAtlasPressed;
        private AudioService audioService;
        private HandMouseOverBehavior handMouseOverBehavior;

        //---------------------------------------------
        //            EVENT HANDLERS
        //---------------------------------------------

        public event EventHandler ButtonTap;
        public event EventHandler GainFocus;
        public event EventHandler LostFocus;

        public override ITask FadeInTask()
        {
            // Input is enabled as soon as the task is created, before the fade runs.
            IsEnable = true;
            return this.FadeBehavior.CreateFadeInTask();
        }

        public override ITask FadeOutTask()
        {
            // Input is disabled immediately, so a button that is fading out cannot be tapped.
            IsEnable = false;
            return this.FadeBehavior.CreateFadeOutTask();
        }

        protected virtual void SetReleasedState()
        {
            // backgroundEnum is the normal sprite passed to the base constructor.
            this.ButtonSpriteAtlasEnum.TextureValue = this.backgroundEnum;
        }

        protected virtual void SetPressedState()
        {
            // The sound plays on every change into the pressed state, including when a drag
            // re-enters the collider.
            if (PressedSfx.HasValue) audioService.Play(PressedSfx.Value);

            ButtonSpriteAtlasEnum.TextureValue = this.buttonAtlasPressed;
        }

        //---------------------------------------------
        //            CONSTRUCTOR
        //---------------------------------------------

        public ButtonBaseEntity(Vector2 position,
                                Type layerType,
                                Enum backgroundEnum,
                                Enum buttonAtlasPressed,
                                float scale = 1f,
                                float localDrawOrder = -0.01f,
                                float seconds =.3f,
                                bool hideAtStartaup = false)
            : this(string.Empty, position, layerType, backgroundEnum, buttonAtlasPressed, scale, localDrawOrder, seconds, hideAtStartaup)
        {
        }

        public ButtonBaseEntity(string name,
                                Vector2 position,
                                Type layerType,
                                Enum backgroundEnum,
                                Enum buttonAtlasPressed,
                                float scale = 1f,
                                float localDrawOrder = -0.01f,
                                float seconds = .3f,
                                bool hideAtStartaup = false)
            : base(name, position, layerType, backgroundEnum, scale, localDrawOrder, hideAtStartaup)
        {
            // A button hidden at startup stays disabled until FadeInTask enables it.
            this.IsEnable = !hideAtStartaup;
            this.StayPressed = true;
            this.PressedSfx = Sfx.ui_button_select;

            this.audioService = WaveServices.GetService<AudioService>();

            this.buttonAtlasPressed = buttonAtlasPressed;

            //Animation
            this.entity.AddComponent(new AnimationUI())
                .AddComponent(new DummyRenderer2D())
                .AddComponent(new MovementBehavior());

            //Collider
            this.background.AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchGestures());

            this.MovementBehavior = this.entity.FindComponent<MovementBehavior>();
            this.TouchGestures = this.background.FindComponent<TouchGestures>();
            this.RectangleCollider2D = this.background.FindComponent<RectangleCollider2D>();
            // The hover hand starts off, and ShowHover switches it on.
            this.handMouseOverBehavior = new HandMouseOverBehavior(this) { IsActive = false };
            this.background.AddComponent(handMouseOverBehavior);

            // These subscriptions are removed again in Dispose.
            this.TouchGestures.TouchPressed += TouchGestures_TouchPressed;
            this.TouchGestures.TouchMoved += TouchGestures_TouchMoved;
            this.TouchGestures.TouchReleased += TouchGestures_TouchReleased;
        }

        protected void TouchGestures_TouchReleased(object sender, GestureEventArgs e)
        {
            // Only the button that claimed the press reacts, and all others ignore the release.
            if (ButtonBaseEntity.CurrentPressedEntity == this.entity)
            {
                // A release outside the collider leaves isPressed false from TouchMoved, so the
                // claim is cleared without a tap.
                if (this.IsEnable && this.isPressed)
                {
                    if (this.ButtonTap != null)
                        this.ButtonTap(this, System.EventArgs.Empty);

                    this.ButtonIsReleased();
                }
                // The claim is cleared even for a disabled button, so that button does not block
                // presses on others.
                ButtonBaseEntity.CurrentPressedEntity = null;
            }
        }

        protected virtual void ButtonIsPressed()
        {
            if (GainFocus != null)
                GainFocus(this.entity, System.EventArgs.Empty);
        }

        protected void TouchGestures_TouchMoved(object sender, GestureEventArgs e)
        {
            if (ButtonBaseEntity.CurrentPressedEntity == this.entity && this.IsEnable)
            {
                // For example, dragging out of the collider sets IsPressed false and shows the
                // released sprite. Dragging back in sets it true, which shows the pressed sprite
                // and plays the sound again.
                if (!this.RectangleCollider2D.Contain(e.GestureSample.Position))
                {
                    this.IsPressed = false;
                }
                else
                {
                    this.IsPressed = true;
                }
            }
        }

        protected void TouchGestures_TouchPressed(object sender, GestureEventArgs e)
        {
            // The press is claimed only when no button holds one and this button is not already
            // pressed. With StayPressed, a tapped button stays pressed and ignores new presses
            // until IsPressed is cleared.
            if (CurrentPressedEntity == null && this.isPressed == false)
            {
                CurrentPressedEntity = this.entity;
                // The claim is taken even when the button is disabled, so that the release handler
                // still resets it.
                if (this.IsEnable)
                {
                    IsPressed = true;

                    this.ButtonIsPressed();
                }
            }
        }

        protected virtual void ButtonIsReleased()
        {
            if (LostFocus != null)
                LostFocus(this.entity, System.EventArgs.Empty);

            // With StayPressed true, the pressed sprite remains after a tap.
            if (!this.StayPressed)
                this.IsPressed = false;
        }

        public override void Dispose()
        {
            this.TouchGestures.TouchPressed -= TouchGestures_TouchPressed;
            this.TouchGestures.TouchMoved -= TouchGestures_TouchMoved;
            this.TouchGestures.TouchReleased -= TouchGestures_TouchReleased;

            base.Dispose();
        }
    }
}
