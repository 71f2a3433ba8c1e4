/*
 * Builds a horizontally scrollable row of avatar cards under the owner entity and tracks which
 * card the player picked. Initialize creates a child container, fills it with one
 * OnlineAvatarComponent per avatar value, and shifts the container so the preselected card is in
 * view. The touch handlers then drag the container, mark when the drag ends and switch the
 * selection on tap. Update reads the isDragging, ClampActive, inertia and MaxLeft fields that the
 * move handler writes. After release it either eases an overscrolled container back into [MaxLeft,
 * 0] or lets it coast with decaying inertia.
 */
using static DBM.Resources.Atlas;
using DBMGameProject.Storage;
using System;
using System.Collections.Generic;
using WaveEngine.Common.Math;
using WaveEngine.Components;
using WaveEngine.Components.Gestures;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.MainMenu.Components
{
    public class AvatarScrollComponent : Behavior
    {

        /// <summary>
        /// Cards are placed every WIDTH + MARGIN_BTW_CARDS = 240 units, the same step the creation
        /// loop writes as contador * 240 and MaxLeft uses for the row length.
        /// </summary>
        private const int MARGIN_BTW_CARDS = 40;

        private const int WIDTH = 200;
        private const int HEIGTH = 250;

        public AVATAR AvatarEnum { get; private set; }

        [RequiredComponent]
        private Transform2D ownerTransform2D;

        [RequiredComponent]
        public TouchGestures TouchGestures;

        private Entity containerPanel;
        private Transform2D containerPanelTransform2D;

        private List<Components.OnlineAvatarComponent> avatarList;
        private OnlineAvatarComponent selectedAvatar;

        private Vector2 minScale = new Vector2(1f);
        private Vector2 maxScale = new Vector2(1.2f);

        /// <summary>
        /// Holds the last drag delta, kept only while the drag stays inside the scroll range; after
        /// release Update moves the container by it and lets it decay.
        /// </summary>
        private Vector2 inertia;
        private bool isDragging;
        /// <summary>
        /// Set when the container is outside [MaxLeft, 0], so that Update springs it back instead
        /// of applying inertia.
        /// </summary>
        private bool ClampActive;
        private float MaxLeft;

        public AvatarScrollComponent(AVATAR selectedAvatar)
        {
            this.AvatarEnum = selectedAvatar;
        }
        protected override void Initialize()
        {
            base.Initialize();

            if (!this.isInitialized)
            {
                avatarList = new List<OnlineAvatarComponent>();

                //Panel to drag
                this.containerPanel = new Entity("Container")
                                .AddComponent(new Transform2D());
                this.containerPanelTransform2D = this.containerPanel.FindComponent<Transform2D>();
                this.Owner.AddChild(this.containerPanel);

                GameStats gameStats = WaveEngine.Components.Catalog.GetItem<GameStats>();
                GameSettings gameSettings = WaveEngine.Components.Catalog.GetItem<GameSettings>();
                // Fifteen avatar values (indices 0 to 14) are offered only when the player is a
                // backer and legendary content is enabled; otherwise only the first eight are
                // offered.
                int countA = gameStats.IsBacker && gameSettings.LegendaryEnabled ? 15 : 8;

                int initPossition = 0;
                int avatarToSelect = 0;

                int contador = 0;

                for (int avatarIndex = initPossition; avatarIndex < countA; avatarIndex++)
                {
                    // Each index is cast straight to AVATAR, so the enum's first countA values are
                    // the ones shown, in display order.
                    var avatarType = (AVATAR)avatarIndex;

                    bool isSelected = avatarType == this.AvatarEnum;

                    var avatarComponent = new OnlineAvatarComponent(
                        avatarType,
                        new Vector2(contador * 240, HEIGTH / 2),
                        minScale: new Vector2(0.7f),
                        maxScale: new Vector2(0.9f),
                        isSelected: isSelected);

                    if (isSelected) {
                        this.selectedAvatar = avatarComponent;
                        // Remembers the card's slot so the container can be shifted to it below;
                        // if no index matches AvatarEnum, slot 0 is used and selectedAvatar stays
                        // null.
                        avatarToSelect = contador;
                    }

                    this.containerPanel.AddChild(avatarComponent.Entity);
                    this.avatarList.Add(avatarComponent);

                    contador++;
                }
                // Takes the row length, negates it and adds 95% of the virtual width, so the last
                // card can scroll in near the right edge. For 8 cards and a virtual width of 1280:
                // -(8 * 240) + 1216 = -704.
                this.MaxLeft= (((countA - initPossition) * (WIDTH + MARGIN_BTW_CARDS)) * -1) + WaveServices.ViewportManager.VirtualWidth * 0.95f;

                this.ownerTransform2D.Rectangle = new RectangleF(
                    -this.ownerTransform2D.X,
                    0,
                    WaveServices.ViewportManager.VirtualWidth,
                    200);

                // Shifts the row so the selected slot sits near the left edge. For slot 3 the
                // offset is 3 * 200 + 3 * 40 - 100 = 620, which moves that card from x 720 to 100.
                this.containerPanelTransform2D.LocalX -= (avatarToSelect*WIDTH + avatarToSelect*40)-WIDTH/2;
                // Starts in clamp mode so the first frames ease the container back into range if
                // that shift overshot MaxLeft.
                this.ClampActive = true;
            }
        }

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();
            // These handlers are detached in DeleteDependencies with the same delegates, so the
            // two lists must stay in step.
            this.TouchGestures.TouchTap += this.touchGestures_TouchTap;
            this.TouchGestures.TouchReleased += touchGestures_TouchReleased;
            this.TouchGestures.TouchMoved += touchGestures_TouchMoved;
        }

        protected override void DeleteDependencies()
        {
            base.DeleteDependencies();
            this.TouchGestures.TouchTap -= this.touchGestures_TouchTap;
            this.TouchGestures.TouchReleased -= touchGestures_TouchReleased;
            this.TouchGestures.TouchMoved -= touchGestures_TouchMoved;
        }

        private void touchGestures_TouchTap(object sender, WaveEngine.Components.Gestures.GestureEventArgs e)
        {
            foreach (var avatarComponent in this.avatarList)
            {
                // Hit-tests the tap against each card's collider and acts on the first card hit
                // only.
                if (avatarComponent.RectangleCollider2D.Contain(e.GestureSample.Position))
                {
                    // Only a different previous card is deselected. Tapping the already selected
                    // card sets IsSelected to true again, which that card ignores because it is
                    // already selected.
                    if (this.selectedAvatar != null && this.selectedAvatar.Name != avatarComponent.Name)
                    {
                        this.selectedAvatar.IsSelected = false;
                    }
                    this.AvatarEnum = avatarComponent.AvatarEnum;
                    this.selectedAvatar = avatarComponent;
                    this.selectedAvatar.IsSelected = true;

                    break;
                }
            }
        }

        void touchGestures_TouchMoved(object sender, WaveEngine.Components.Gestures.GestureEventArgs e)
        {
            float newPosition = this.containerPanelTransform2D.LocalX + e.GestureSample.DeltaTranslation.X;

            // Outside the range the drag drops its inertia and turns clamping on, so on release
            // the row springs back rather than coasting further out.
            if (newPosition < this.MaxLeft || newPosition > 0)
            {
                this.ClampActive = true;
                this.inertia = Vector2.Zero;
            }
            else
            {
                this.ClampActive = false;
                this.inertia = e.GestureSample.DeltaTranslation;
            }

            float maxExceedingDrag = 200;
            // The drag may overshoot each end by at most 200 units; with MaxLeft at -704, LocalX
            // stays within [-904, 200].
            this.containerPanelTransform2D.LocalX = MathHelper.Clamp(newPosition, (this.MaxLeft) - maxExceedingDrag, maxExceedingDrag);

            isDragging = true;
        }

        void touchGestures_TouchReleased(object sender, WaveEngine.Components.Gestures.GestureEventArgs e)
        {
            isDragging = false;
        }

        protected override void Update(TimeSpan gameTime)
        {

            // Nothing is animated while a finger is down; TouchMoved alone positions the container
            // then.
            if (!isDragging)
            {
                if (this.ClampActive)
                {
                    var position = this.containerPanelTransform2D.LocalX;
                    float margin = 0.8f;

                    if (position > 0)
                    {
                        // Moves 40% of the remaining way to 0 each frame (100, 60, 36, ...).
                        // Clamping ends once the position before the move is within 0.8 units of
                        // the bound.
                        this.containerPanelTransform2D.LocalX = MathHelper.Lerp(position, 0, 0.4f);

                        if (MathHelper.Distance(position, 0) < margin)
                        {
                            this.ClampActive = false;
                        }
                    }
                    else if (position < this.MaxLeft)
                    {
                        this.containerPanelTransform2D.LocalX = MathHelper.Lerp(this.containerPanelTransform2D.LocalX, this.MaxLeft, 0.4f);

                        if (MathHelper.Distance(position, this.MaxLeft) < margin)
                        {
                            this.ClampActive = false;
                        }
                    }
                    else
                    {
                        this.ClampActive = false;
                    }
                }
                else if (this.inertia.Length() > 0.01f)
                {
                    var newPosition = this.containerPanelTransform2D.LocalX + this.inertia.X;
                    // Coasting stops at once at either bound instead of crossing it.
                    if (newPosition > 0 || newPosition < this.MaxLeft)
                    {
                        this.inertia = Vector2.Zero;
                        return;
                    }
                    this.containerPanelTransform2D.LocalX = newPosition;
                    // Inertia keeps 90% of its value each frame, e.g. 20, 18, 16.2, until its
                    // length falls to 0.01 or below.
                    this.inertia = Vector2.Lerp(this.inertia, Vector2.Zero, 0.1f);
                }
            }
        }
    }
}
