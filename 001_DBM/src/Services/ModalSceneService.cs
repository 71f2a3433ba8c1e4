/*
 * Shows modal scenes over the current game screen, one modal screen context at a time, and
 * restores the screen underneath when they close. The context that is active when the first modal
 * opens becomes the base context. It keeps drawing, and it is either paused or left updating with
 * its touch input detached, depending on each modal's PauseBaseScene. modalScenesStack records the
 * open modals, and the top one is the one shown. When the shown scene is deactivated, the handler
 * pops it and either pushes the next modal again or restores the base context. Initialize must run
 * first, since it creates the stack and subscribes to deactivation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common;
using WaveEngine.Framework.Services;
using DBM.Scenes.GamePlay;
using WaveEngine.Framework;
using WaveEngine.Components.Transitions;
using DBM.Common;
using DBM.Extensions;
using WaveEngine.Extensions;

namespace DBM.Services
{
    public class ModalSceneService : Service
    {
        /// <summary>
        /// Open modals, with the one currently on screen at the top. Lower entries are pushed again
        /// when the top one closes.
        /// </summary>
        Stack<ModalScene> modalScenesStack;
        /// <summary>
        /// Pause state of the base context, restored by RecoverBaseContextState.
        /// </summary>
        bool isBaseContextPaused;
        /// <summary>
        /// Screen context under the modals. It is set to null when the modal session ends.
        /// </summary>
        ScreenContext baseContext;

        /// <summary>
        /// Null when no modal is open, which is how the other methods test for an active modal
        /// session.
        /// </summary>
        public ModalScene CurrentModalScene
        {
            get
            {
                ModalScene currentScene = null;
                if (modalScenesStack.Count > 0)
                {
                    currentScene = modalScenesStack.Peek();
                }

                return currentScene;
            }
        }

        protected override void Initialize()
        {
            modalScenesStack = new Stack<ModalScene>();
            WaveServices.ScreenContextManager.OnDesactivatingScene += ScreenContextManager_OnDesactivatingScene;
        }

        protected override void Terminate()
        {
        }

        /// <summary>
        /// The first modal captures the base context. A later modal replaces the shown context:
        /// with discardExisting the current modal is dropped from the stack, otherwise it is kept
        /// so it returns when the new one closes.
        /// </summary>
        public void ShowModalScene(ModalScene modalScene, bool discardExisting = false)
        {
            if (CurrentModalScene == null)
            {
                var screenContext = WaveServices.ScreenContextManager.CurrentContext;
                isBaseContextPaused = (screenContext.Behavior | ScreenContextBehaviors.UpdateInBackground) == 0;
                this.baseContext = screenContext;

                // set to visible mode
                screenContext.Behavior |= ScreenContextBehaviors.DrawInBackground;

                // if context will not be paused only unsubscribe scene inputs
                if (!isBaseContextPaused)
                {
                    (baseContext[0] as BaseScene).UnsubscribeTouchables();
                }
            }
            else
            {
                if (discardExisting)
                {
                    modalScenesStack.Pop();
                    WaveServices.ScreenContextManager.Pop(true);
                }
                else
                {
                    WaveServices.ScreenContextManager.Pop(false);
                }
            }

            // The modal is recorded before its context is pushed, so CurrentModalScene already
            // names it while the push happens.
            modalScenesStack.Push(modalScene);

            PushModalScene(modalScene);
        }

        /// <summary>
        /// Closes the whole modal chain at once, but only when the shown context actually holds the
        /// current modal.
        /// </summary>
        public void CloseAllModalScenes()
        {
            var screenContext = WaveServices.ScreenContextManager.CurrentContext;

            if (CurrentModalScene != null &&
                screenContext != null &&
                screenContext.GetScenes().Contains(CurrentModalScene))
            {
                // The stack is cleared before the pop. If the deactivation handler runs, it then
                // sees no current modal and neither pushes a modal again nor restores the base a
                // second time, so restoring happens once, here.
                modalScenesStack.Clear();
                WaveServices.ScreenContextManager.Pop(true);

                RecoverBaseContextState();
            }
        }

        /// <summary>
        /// When the shown modal is deactivated, the chain moves to the next modal. When a scene of
        /// the base context is deactivated, the base is going away, so the session is dropped
        /// without restoring anything.
        /// </summary>
        void ScreenContextManager_OnDesactivatingScene(Scene scene)
        {
            if (CurrentModalScene != null)
            {
                if (CurrentModalScene == scene)
                {
                    modalScenesStack.Pop();

                    if (CurrentModalScene != null)
                    {
                        PushModalScene(CurrentModalScene);
                    }
                    else
                    {
                        RecoverBaseContextState();
                    }
                }
                else
                {
                    if (baseContext.GetScenes().Contains(scene))
                    {
                        baseContext = null;
                        modalScenesStack.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Undoes what the modal session did to the base context and ends the session. It
        /// dereferences baseContext, so it must run while the session is still active.
        /// </summary>
        void RecoverBaseContextState()
        {
            if (!isBaseContextPaused)
            {
                (baseContext[0] as BaseScene).SubscribeTouchables();
            }

            SetBaseContextPaused(isBaseContextPaused);
            this.baseContext = null;
        }

        /// <summary>
        /// Each modal sets the base context's pause state again, so switching between modals with
        /// different PauseBaseScene values pauses or resumes the base to match.
        /// </summary>
        void PushModalScene(ModalScene modalScene)
        {
            SetBaseContextPaused(modalScene.PauseBaseScene);

            var transition = GetModalTransition();
            // The new context is named after the modal's type name.
            var screen = new ScreenContext(modalScene.GetType().Name, modalScene);
            WaveServices.ScreenContextManager.Push(screen, transition);
        }

        /// <summary>
        /// Pausing clears the UpdateInBackground flag and pauses the base scenes, and resuming sets
        /// the flag and resumes them. Only the first scene's IsPaused is checked, which avoids
        /// pausing or resuming twice.
        /// </summary>
        private void SetBaseContextPaused(bool isPaused)
        {
            if (isPaused)
            {
                // stop updating in background
                this.baseContext.Behavior = this.baseContext.Behavior & ~ScreenContextBehaviors.UpdateInBackground;

                if (!this.baseContext[0].IsPaused)
                {
                    this.baseContext.PauseScenes();
                }
            }
            else
            {
                // keep updating in background
                this.baseContext.Behavior |= ScreenContextBehaviors.UpdateInBackground;

                if (baseContext[0].IsPaused)
                {
                    this.baseContext.ResumeScenes();
                }
            }
        }

        /// <summary>
        /// Every modal push uses a cross-fade lasting DBMBaseScene.ModalTransitionsTime.
        /// </summary>
        private ScreenTransition GetModalTransition()
        {
            return new CrossFadeTransition(DBMBaseScene.ModalTransitionsTime);
        }
    }
}
