/*
 * Drives a CarrouselComponent's Index from touch drags or the A and D keys through a small state
 * machine. In Pressed, a touch inside the owner's collider records the start point and index and
 * switches to dragging. With no touch, A or D nudges the index by 0.01 and starts a move left or
 * right. While dragging, each unit of touch travel along the chosen axis shifts the index by
 * 0.004. When the touch lifts, or a key move is under way, DoCarouselIndexAnimation eases the
 * index to a whole value, then returns to Pressed and raises Release.
 */
namespace DBM.Common.Components
{
    using System;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Physics2D;
    using WaveEngine.Framework.Services;
    using WaveEngine.Common.Math;
    using Math = System.Math;

    /// <summary>
    /// Behavior to manage behavior for the carrousel
    /// </summary>
    public class CarrouselDragBehavior : Behavior
    {
        [RequiredComponent(false)]
        private Collider2D collider;

        [RequiredComponent(false)]
        protected CarrouselComponent carrouselComponent;

        protected Vector2 firstTouch;
        private float initialIndex;
        private bool isAnimationSoundPlayed;

        public CarrouselDragStates State { get; set; }

        public DragModes DragMode { get; set; }

        public EventHandler Pressed;
        public EventHandler Release;

        private Services.AudioService audioService;

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();
            this.audioService = WaveServices.GetService<Services.AudioService>();
            // The collider is looked up without requiring it, so a missing collider is not caught
            // here.
            this.collider = this.Owner.FindComponent<Collider2D>(false);
        }

        protected override void Update(TimeSpan gameTime)
        {
            switch (this.State)
            {
                case CarrouselDragStates.Pressed:
                    // Only the first touch point is read.
                    if (WaveServices.Input.TouchPanelState.Count > 0)
                    {
                        // To know if the carrousel has to start draging the press should be inside the component's collider area
                        Vector2 position = WaveServices.Input.TouchPanelState[0].Position;
                        // The touch position is converted by the viewport manager before the
                        // collider test and the drag arithmetic.
                        WaveServices.ViewportManager.RecoverPosition(ref position);

                        if (this.collider.Contain(position))
                        {
                            this.firstTouch = position;
                            this.initialIndex = this.carrouselComponent.Index;
                            this.State = CarrouselDragStates.Draggin;
                            this.OnPressed();
                        }
                    }
                    else if (WaveServices.Input.KeyboardState.IsConnected)
                    {
                        if (WaveServices.Input.KeyboardState.IsKeyPressed(WaveEngine.Common.Input.Keys.D))
                        {
                            this.State = CarrouselDragStates.MoveRight;
                            // The 0.01 nudge makes the ceiling in MoveRight land on the next whole
                            // index: 2 becomes 2.01, which rounds up to 3.
                            this.carrouselComponent.Index += 0.01f;
                        }
                        else if (WaveServices.Input.KeyboardState.IsKeyPressed(WaveEngine.Common.Input.Keys.A))
                        {
                            this.State = CarrouselDragStates.MoveLeft;
                            this.carrouselComponent.Index -= 0.01f;
                        }
                    }

                    break;
                case CarrouselDragStates.Draggin:
                    if (WaveServices.Input.TouchPanelState.Count > 0)
                    {
                        Vector2 position = WaveServices.Input.TouchPanelState[0].Position;
                        WaveServices.ViewportManager.RecoverPosition(ref position);

                        float loss;
                        if (this.DragMode == DragModes.Horizontal)
                        {
                            // Moving the finger left makes loss positive and raises the index; 250
                            // units of travel equals one index step at 0.004.
                            loss = (this.firstTouch - position).X;
                        }
                        else
                        {
                            loss = (this.firstTouch - position).Y;
                        }

                        this.carrouselComponent.Index = this.initialIndex + (loss * 0.004f);
                    }
                    else
                    {
                        this.State = CarrouselDragStates.Released;
                    }

                    break;
                case CarrouselDragStates.Released:
                    {
                        // After a drag the carousel settles on the nearest whole index.
                        int destination = (int)Math.Round(this.carrouselComponent.Index);
                        this.DoCarouselIndexAnimation(destination);
                        break;
                    }

                case CarrouselDragStates.MoveRight:
                    {
                        int destination = (int)Math.Ceiling(this.carrouselComponent.Index);
                        this.DoCarouselIndexAnimation(destination);
                        break;
                    }

                case CarrouselDragStates.MoveLeft:
                    {
                        int destination = (int)Math.Floor(this.carrouselComponent.Index);
                        this.DoCarouselIndexAnimation(destination);
                        break;
                    }

            }
        }

        private void DoCarouselIndexAnimation(int destination)
        {
            // The distance is measured before this frame's lerp, so the snap check uses the
            // previous frame's gap.
            float distance = Math.Abs(this.carrouselComponent.Index - destination);

            if (!this.isAnimationSoundPlayed && distance > 0.05f)
            {                    
                this.isAnimationSoundPlayed = true;
            }   

            // Each frame covers 20% of the remaining gap; for example, a 0.3 gap becomes 0.24 and
            // then 0.192.
            this.carrouselComponent.Index = MathHelper.Lerp(this.carrouselComponent.Index, destination, 0.2f);
            if (distance <= 0.05f)
            {
                // Within 0.05 the index snaps exactly to the destination, so the lerp never has to
                // converge fully.
                this.carrouselComponent.Index = destination;
                this.isAnimationSoundPlayed = false;                
                this.State = CarrouselDragStates.Pressed;
                this.OnRelease();
            }
        }

        protected void OnPressed()
        {
            EventHandler handler = this.Pressed;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected void OnRelease()
        {
            EventHandler handler = this.Release;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public enum CarrouselDragStates
        {
            // Detect when the player pressed in an empty area of the screen
            Pressed,

            // The carrousel rotate because the player is dragging
            Draggin,

            // The player stops drag the carrousel
            // Calculate the carrousel destination and restart the state to "Pressed"
            Released,

            // Move some position left
            MoveLeft,

            // Move some position right
            MoveRight
        }

        public enum DragModes
        {
            Horizontal,
            Vertical
        }
    }
}
