/*
 * Runs a tutorial overlay on top of another screen. It dims the screen with a mask texture, shows
 * up to two pointing hands, runs a flow task supplied by a subclass, and then pops itself.
 * Entities registered through AttachEntity are moved into this scene when it starts and are put
 * back in their original scene or parent when it closes, keeping their Position values. A
 * full-screen touch area skips the running step when tapped, and it turns on only once no finger
 * is touching. Subclasses set the protected hand and mask fields, usually right after
 * ClearCommonVisibility, and then call UpdateCommonVisibility to apply them. The stopwatch service
 * stays locked from CreateScene until CloseScene.
 */
namespace DBM.Scenes.Tutorial
{
    using DBM.Common;
    using DBM.Common.Layers;
    using DBM.Extensions;
    using DBM.Factories;
    using DBM.Services.StopWatchService;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WaveEngine.Common.Graphics;
    using WaveEngine.Common.Math;
    using WaveEngine.Components.Gestures;
    using WaveEngine.Components.Graphics3D;
    using WaveEngine.Extensions;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Extensions.Drawables;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Physics2D;
    using WaveEngine.Framework.Services;
    using WaveEngine.Materials;

    /// <summary>
    /// Subclasses provide the page sequence through CreateFlowTask. Any AttachEntity call must
    /// happen before Start, in practice in the subclass constructor, because Start is what moves
    /// the recorded entities in.
    /// </summary>
    public abstract class TutorialBaseScene : DBMBaseScene
    {
        /// <summary>
        /// Set to locked at the end of CreateScene and unlocked only in CloseScene.
        /// </summary>
        private CommonStopWatchService stopWatchService;
        private Entity blackPanel;
        private Entity hand1;
        private Entity hand2;
        private TouchGestures backTouch;
        private Transform2D hand1Transform;
        private Transform2D hand2Transform;
        private Transform2D blackPanelTransform;
        /// <summary>
        /// Written to the black panel's transform by UpdateCommonVisibility. ClearCommonVisibility
        /// does not reset it, so it keeps its last value until a subclass overwrites it.
        /// </summary>
        protected Vector2 backgroundMaskPosition;
        /// <summary>
        /// Vector2.Zero means the hand is hidden, because UpdateCommonVisibility derives visibility
        /// from these values.
        /// </summary>
        protected Vector2 hand1Position;
        protected Vector2 hand2Position;
        /// <summary>
        /// Flip mirrors the hand horizontally. Vertical rotates it by -90 degrees and makes the
        /// jump shake vertical.
        /// </summary>
        protected bool hand1Flip;
        protected bool hand1Vertical;
        protected bool hand2Flip;
        protected bool hand2Vertical;
        protected DBM.Resources.Sprites.BackgroundMask backgroundMask;
        /// <summary>
        /// Assigned in Start. Both the back-tap handler and the end-of-flow CloseScene depend on
        /// it.
        /// </summary>
        protected ITask flowTask;
        /// <summary>
        /// Maps each moved entity to the scene it came from, so CloseScene can add it back to that
        /// scene's EntityManager.
        /// </summary>
        protected Dictionary<Entity, Scene> detachedEntitiesByScene;
        /// <summary>
        /// Maps each moved entity to its former parent, so CloseScene can re-add it as a child of
        /// that parent.
        /// </summary>
        protected Dictionary<Entity, Entity> detachedEntitiesByEntity;

        public TutorialBaseScene()
        {
            this.detachedEntitiesByScene = new Dictionary<Entity, Scene>();
            this.detachedEntitiesByEntity = new Dictionary<Entity, Entity>();
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            this.RegisterGameplayLayers();
            // Only depth and stencil are cleared, so the color already drawn by the screen
            // underneath stays visible behind this overlay.
            this.ClearFlags = ClearFlags.DepthAndStencil;

            this.stopWatchService = WaveServices.GetService<CommonStopWatchService>();

            // The panel starts with the black mask. Its rectangle matches the texture's pixel size
            // and is resized the same way whenever the mask changes.
            string materialPath = WaveEngine.Extensions.Resources.ResourceManager.GetResourcePath(DBM.Resources.Sprites.BackgroundMask.mascara_black);
            Texture2D texture2d = this.Assets.LoadAsset<Texture2D>(materialPath);
            this.blackPanel = new Entity()
                                .AddComponent(new Transform2D
                                {
                                    Rectangle = new RectangleF(
                                        0,
                                        0,
                                        texture2d.Width,
                                        texture2d.Height),
                                    DrawOrder = 10.0f
                                })
                                .AddComponent(
                                    new MaterialsMap(
                                        new StandardMaterial()
                                        {
                                            LayerType = CustomLayers.BackAlphaLayer,
                                            Diffuse = texture2d,
                                            LightingEnabled = false
                                        }))
                                .AddComponent(new ExpandTextureComponent());
            this.blackPanelTransform = this.blackPanel.FindComponent<Transform2D>();
            this.EntityManager.Add(this.blackPanel);

            // Starts inactive so that a finger still down from the previous screen cannot count as
            // a tap. Start enables it once the touch panel reports no touches.
            this.backTouch = new TouchGestures()
            {
                IsActive = false
            };

            // Covers the whole virtual viewport and has a collider, so a tap anywhere in that area
            // reaches backTouch.
            Entity backTouchEntity = new Entity()
                .AddComponent(new Transform2D()
                {
                    DrawOrder = -10f,
                    Rectangle = new RectangleF(
                                            0,
                                            0,
                                            WaveServices.ViewportManager.VirtualWidth,
                                            WaveServices.ViewportManager.VirtualHeight)
                })
                .AddComponent(new RectangleCollider2D())
                .AddComponent(this.backTouch);
            this.EntityManager.Add(backTouchEntity);

            // A tap skips the current step of the flow. Steps wrapped with AsSkippableTask can
            // finish early this way, and a wait from CreateBackTapTask listens to this same
            // gesture component.
            this.backTouch.TouchTap += (s, e) =>
            {
                if (this.flowTask.TaskState != TaskState.Finished)
                {
                    this.flowTask.TrySkip();
                }
            };

            // Both hands are created at the origin. Their real position and visibility are set by
            // UpdateCommonVisibility.
            this.hand1 = TutorialFactory.CreateTutorialHand(Vector2.Zero, CustomLayers.SidePanelLayer, 0.0, true, -100);
            this.hand1Transform = this.hand1.FindComponent<Transform2D>();
            this.EntityManager.Add(this.hand1);

            this.hand2 = TutorialFactory.CreateTutorialHand(Vector2.Zero, CustomLayers.SidePanelLayer, 0.0, true, -100);
            this.hand2Transform = this.hand2.FindComponent<Transform2D>();
            this.EntityManager.Add(this.hand2);

            this.stopWatchService.IsLocked = true;
        }

        protected override void Start()
        {
            base.Start();

            // Fires once the touch count reaches zero and then enables the full-screen tap area.
            TaskFactory.ContinueWith(TaskFactory.CreateWaitConditionTask(this, () => WaveServices.Input.TouchPanelState.Count == 0), () => { this.backTouch.IsActive = true; }).Run();

            // The position is read before detaching and written back after adding, so the entity
            // keeps the same Position value under its new owner. Entities from both dictionaries
            // end up directly in this scene.
            foreach (var linkEntity in this.detachedEntitiesByScene.Keys.Concat(this.detachedEntitiesByEntity.Keys))
            {
                Transform2D linkTransform = linkEntity.FindComponent<Transform2D>();
                Vector2 originalPosition = linkTransform.Position;

                linkEntity.DetachFromOwner();
                this.EntityManager.Add(linkEntity);
                linkTransform.Position = originalPosition;
            }

            // When the subclass flow ends, CloseScene runs as its continuation and dismisses the
            // overlay.
            this.flowTask = this.CreateFlowTask()
                           .ContinueWith(() => { this.CloseScene(); });

            this.flowTask.Run();
        }

        protected abstract ITask CreateFlowTask();

        /// <summary>
        /// Hides both hands by zeroing their positions, switches back to the black mask, and clears
        /// flip and rotation. backgroundMaskPosition is left as it was.
        /// </summary>
        protected virtual void ClearCommonVisibility()
        {
            this.hand1Position = Vector2.Zero;
            this.hand2Position = Vector2.Zero;
            this.backgroundMask = DBM.Resources.Sprites.BackgroundMask.mascara_black;

            this.hand1Flip = false;
            this.hand1Vertical = false;
            this.hand2Flip = false;
            this.hand2Vertical = false;
        }

        /// <summary>
        /// A hand is shown only if its position is not exactly (0,0). For each visible hand it
        /// applies position, flip and rotation, then resets the jump effect from the new spot. It
        /// then rebuilds the mask material from backgroundMask on every call.
        /// </summary>
        protected virtual void UpdateCommonVisibility()
        {
            this.hand1.IsVisible = this.hand1Position != Vector2.Zero;
            this.hand2.IsVisible = this.hand2Position != Vector2.Zero;

            if (this.hand1.IsVisible)
            {
                this.hand1Transform.Position = this.hand1Position;
                this.hand1Transform.Effect = this.hand1Flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                // For a vertical hand the rotation is -π/2 (-90 degrees) and the origin moves to
                // UnitX, so it rotates around a different corner than a horizontal hand.
                this.hand1Transform.Rotation = this.hand1Vertical ? -(float)(Math.PI / 2) : 0;
                this.hand1Transform.Origin = this.hand1Vertical ? Vector2.UnitX : Vector2.Zero;
                JumpingBehavior jumpBehaviour = this.hand1.FindComponent<JumpingBehavior>();
                jumpBehaviour.HorizonantalShake = !this.hand1Vertical;
                // Runs after the new position has been set, so the jump starts from where the hand
                // now is and not from its previous place.
                jumpBehaviour.UpdateInitialPosition();
                jumpBehaviour.DoEffect();
            }

            if (this.hand2.IsVisible)
            {
                this.hand2Transform.Position = this.hand2Position;
                this.hand2Transform.Effect = this.hand2Flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                this.hand2Transform.Rotation = this.hand2Vertical ? -(float)(Math.PI / 2) : 0;
                this.hand2Transform.Origin = this.hand2Vertical ? Vector2.UnitX : Vector2.Zero;
                JumpingBehavior jumpBehaviour = this.hand2.FindComponent<JumpingBehavior>();
                jumpBehaviour.HorizonantalShake = !this.hand2Vertical;
                jumpBehaviour.UpdateInitialPosition();
                jumpBehaviour.DoEffect();
            }

            string materialPath = WaveEngine.Extensions.Resources.ResourceManager.GetResourcePath(this.backgroundMask);
            Texture2D texture2d = this.Assets.LoadAsset<Texture2D>(materialPath);

            // The texture is baked into the material, so the whole MaterialsMap is replaced.
            // RefreshDependencies then re-binds the components that use it to the new map.
            this.blackPanel.RemoveComponent<MaterialsMap>();
            this.blackPanel.AddComponent(
                 new MaterialsMap(
                     new StandardMaterial()
                     {
                         LayerType = CustomLayers.BackAlphaLayer,
                         Diffuse = texture2d,
                         LightingEnabled = false
                     }));
            this.blackPanel.RefreshDependencies();
            this.blackPanelTransform.Position = this.backgroundMaskPosition;
            // Resizes the panel to the new texture, for example a 512x256 mask gives a 512x256
            // rectangle, and then rebuilds the expanded mesh to match.
            this.blackPanelTransform.Rectangle = new RectangleF(
                                                     0,
                                                     0,
                                                     texture2d.Width,
                                                     texture2d.Height);
            this.blackPanel.FindComponent<ExpandTextureComponent>().RefreshMesh();
        }

        /// <summary>
        /// Completes on a tap on the same full-screen backTouch that also skips steps. Pages use it
        /// as their final "tap to continue" step.
        /// </summary>
        protected ITask CreateBackTapTask()
        {
            return TaskFactory.CreateWaitTapTask(this, this.backTouch);
        }

        /// <summary>
        /// Returns every moved entity to its recorded scene or parent, preserving Position the same
        /// way Start does. Then it pops this screen context and unlocks the stopwatch.
        /// </summary>
        protected virtual void CloseScene()
        {
            foreach (var detachedEntity in this.detachedEntitiesByScene)
            {
                Transform2D linkTransform = detachedEntity.Key.FindComponent<Transform2D>();
                Vector2 originalPosition = linkTransform.Position;

                detachedEntity.Key.DetachFromOwner();

                detachedEntity.Value.EntityManager.Add(detachedEntity.Key);
                linkTransform.Position = originalPosition;
            }

            foreach (var detachedEntity in this.detachedEntitiesByEntity)
            {
                Transform2D linkTransform = detachedEntity.Key.FindComponent<Transform2D>();
                Vector2 originalPosition = linkTransform.Position;

                detachedEntity.Key.DetachFromOwner();
                detachedEntity.Value.AddChild(detachedEntity.Key);

                linkTransform.Position = originalPosition;
            }

            WaveServices.ScreenContextManager.Pop(true);
            this.stopWatchService.IsLocked = false;
        }

        /// <summary>
        /// Records where the entity lives now, either its parent or, with no parent, its scene. The
        /// move itself happens in Start. Dictionary.Add throws if the same entity is attached
        /// twice.
        /// </summary>
        protected void AttachEntity(Entity entity)
        {
            if (entity.Parent != null)
            {
                this.detachedEntitiesByEntity.Add(entity, entity.Parent);
            }
            else
            {
                this.detachedEntitiesByScene.Add(entity, entity.Scene);
            }
        }
    }
}
