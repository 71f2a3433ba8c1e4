/*
 * Shows one detail entity at a time as a child of the owner, animates it in through
 * AppearBehavior, and dismisses it when TouchOutBehavior reports a touch outside it. Show is the
 * entry point: it hides any current entity, positions and aligns the owner, then chains
 * AppearInTask. detailEntity is the shared state: it is set when a child is added and cleared only
 * at the end of AppearOutTask, and each task method returns an empty task when that state already
 * rules it out. IsLocked blocks Show and touch-out dismissal but not a direct AppearOutTask.
 */
using System;
using DBM.Common.Components;
using DBM.Extensions;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.UI;

namespace DBM.Scenes.GamePlay.Components
{
    public class BaseZoomComponent : Component
    {
        [RequiredComponent]
        protected Transform2D transform2D;
        [RequiredComponent]
        protected TouchOutBehavior touchOutBehavior;
        [RequiredComponent]
        protected AppearBehavior appearBehavior;
        [RequiredComponent]
        public EdgeAlignmentComponent EdgeAlignmentComponent;

        protected Entity detailEntity;
        /// <summary>
        /// Set by Show and invoked at most once, by TouchOutDetected, which clears it afterwards.
        /// </summary>
        private Action onClosingAction;

        public bool IsLocked { get; set; }
        public bool IsVisible => appearBehavior.ZoomIn;

        public ITask AppearInTask(Entity entity)
        {
            var task = TaskFactory.CreateEmptyTask(Owner.Scene);

            if (detailEntity == null)
            {
                detailEntity = entity;
                Owner.AddChild(entity);
                // Touch-out detection is switched on only after the appear animation has finished.
                task = task.ContinueWith(appearBehavior.AppearIn())
                           .ContinueWith(()=>
                           {
                               touchOutBehavior.IsActive = true;
                           });
            }

            return task;
        }

        public ITask AppearOutTask()
        {
            var task = TaskFactory.CreateEmptyTask(Owner.Scene);

            if (detailEntity != null)
            {
                // The name is read now and the child is looked up by that name when the step runs,
                // which does nothing if it is already gone.
                var entityName = detailEntity.Name;
                touchOutBehavior.IsActive = false;
                task = task.ContinueWith(appearBehavior.AppearOut())
                           .ContinueWith(() =>
                           {
                               var child = Owner.FindChild(entityName);

                               if (child != null)
                               {
                                   child.RemoveFromOwner();
                               }
                           })
                           .Delay(TimeSpan.FromSeconds(0.2))
                           .ContinueWith(()=>
                           {
                               // detailEntity stays set through the 0.2 s delay, so AppearInTask
                               // calls made in that window return an empty task.
                               detailEntity = null;
                           });
            }

            return task;
        }

        protected ITask Show(Entity entity, Vector2 position, Vector2 maxScale, HorizontalAlignment aligment, Action openAction, Action closingAction, Entity fromEntity)
        {
            var task = TaskFactory.CreateEmptyTask(Owner.Scene);

            // A call is ignored while locked, for a null entity, or while an appear animation is
            // still running.
            if (!IsLocked && entity != null && !appearBehavior.IsActive)
            {
                onClosingAction = closingAction;

                // A shown entity is hidden first; the final AppearInTask call sits in a lambda, so
                // it reads detailEntity only when that step runs, after the hide has cleared it.
                if (detailEntity != null)
                {
                    task = task.ContinueWith(AppearOutTask());
                }

                task = task.ContinueWith(() =>
                                         {
                                             if (openAction != null) openAction();
                                             touchOutBehavior.ResetColliders();
                                             transform2D.Position = position;

                                             EdgeAlignmentComponent.HorizontalAlignment = aligment;
                                             if (aligment == HorizontalAlignment.Left)
                                             {
                                                 EdgeAlignmentComponent.Margin = new Thickness(position.X, 0, 0, 0);
                                                 EdgeAlignmentComponent.Resize();
                                             }
                                             else if (aligment == HorizontalAlignment.Right)
                                             {
                                                 // Right alignment measures the margin from the
                                                 // limited right edge: with that edge at 1280 and
                                                 // position.X at 1000 the right margin is 280.
                                                 var rightSide = WaveServices.ViewportManager.LimitedRightEdge();
                                                 EdgeAlignmentComponent.Margin = new Thickness(0, 0, rightSide - position.X, 0);
                                                 EdgeAlignmentComponent.Resize();
                                             }


                })
                           .ContinueWith(() => AppearInTask(entity));
            }

            return task;
        }

        protected override void Initialize()
        {
            base.Initialize();
            if (!isInitialized)
            {
                // Removing before adding keeps a single subscription even if this block runs more
                // than once.
                touchOutBehavior.TouchOutDetected -= TouchOutDetected;
                touchOutBehavior.TouchOutDetected += TouchOutDetected;
            }
        }

        protected virtual void TouchOutDetected(object sender, EventArgs e)
        {
            var task = TaskFactory.CreateEmptyTask(Owner.Scene);

            if (!IsLocked && detailEntity != null )
            {
                touchOutBehavior.IsActive = false;

                if (onClosingAction != null)
                {
                    onClosingAction();
                    onClosingAction = null;
                }

                task = task.ContinueWith(AppearOutTask());
            }

            // The task is run in every case; when nothing is shown it is empty.
            task.Run();
        }
    }
}
