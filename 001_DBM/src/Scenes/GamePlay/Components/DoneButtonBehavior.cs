/*
 * Drives the end-of-turn button from the build phase stopwatch. Update shows the button while that
 * timer is above zero and hides it otherwise. It also detaches or reattaches the progress bar
 * depending on whether the stopwatch is paused on slowdown, and picks one of four backgrounds from
 * that and IsPassTurnModeActive. Touch handlers raise Pressed, PressedWhenLocked or ShowHint and,
 * on release, force the timer to zero. isChangeEnumActive is shared between Update and ChangeEnum
 * so that only one background swap runs at a time.
 */
using System;
using DBM.Common.Components;
using DBM.Extensions;
using DBM.Factories;
using static DBM.Resources.Atlas;
using static DBM.Resources.Audio;
using DBM.Scenes.GamePlay.Entities;
using DBM.Services;
using DBM.Services.StopWatchService;
using WaveEngine.Components.Gestures;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.GamePlay.Components
{
    public class DoneButtonBehavior : Behavior
    {
        [RequiredComponent]
        private FadeBehavior fadeBehavior;

        [RequiredComponent]
        private PulseBehavior pulseBehavior;

        [RequiredComponent]
        private SimpleTimerBehavior simpleTimerBehavior;

        [RequiredComponent]
        private TouchGestures touchGestures;

        private CommonStopWatchService stopWatchService;

        private AudioService audioService;

        /// <summary>
        /// True while ChangeEnum's fade-out, swap and fade-in chain is running; Update starts no
        /// swap or fade-in meanwhile.
        /// </summary>
        private bool isChangeEnumActive;

        public event EventHandler PressedWhenLocked;
        public event EventHandler Pressed;
        public event EventHandler<string> ShowHint;

        private readonly CubicEase ease = new CubicEase {EasingMode = EasingMode.EaseInOut};
        private readonly DoneButtonEntity doneButton;
        private readonly ProgressBarEntity progressBarEntity;

        /// <summary>
        /// Set on the first release in pass-turn mode, so a second press and release go through.
        /// </summary>
        private bool showHintIsRaised = false;

        public bool IsPassTurnModeActive = false;
        public bool IsLocked = false;

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();

            stopWatchService = WaveServices.GetService<CommonStopWatchService>();
            audioService = WaveServices.GetService<AudioService>();
        }

        protected override void Initialize()
        {
            base.Initialize();

            // The handlers are lambdas that cannot be unsubscribed, so the isInitialized guard
            // keeps them from being added twice.
            if (!isInitialized)
            {
                simpleTimerBehavior.TimeIsUp += (o,e) => pulseBehavior.PlayTask().Run();

                touchGestures.TouchPressed += (o,e) =>
                                              {
                                                  // The bar moves down 2 units while held and back up
                                                  // on release.
                                                  progressBarEntity.Transform2D.LocalY += 2;
                                                  if (!IsLocked)
                                                  {
                                                      // Press and release use the same test, and the press
                                                      // sees showHintIsRaised before the release changes
                                                      // it: in pass-turn mode the first press raises
                                                      // nothing and its release shows the hint; the second
                                                      // press raises Pressed and its release zeroes the
                                                      // timer and clears the flag.
                                                      if (showHintIsRaised || !IsPassTurnModeActive)
                                                      {
                                                          if (this.Pressed != null)
                                                              this.Pressed(this, EventArgs.Empty);
                                                      }
                                                  }
                                              };

                touchGestures.TouchReleased += (o,e) =>
                                               {
                                                   // The sound plays on every release, locked or not.
                                                   audioService.Play(Sfx.ui_button_select);
                                                   progressBarEntity.Transform2D.LocalY -= 2;
                                                   if (IsLocked)
                                                   {
                                                       if (this.PressedWhenLocked != null)
                                                           this.PressedWhenLocked(this, EventArgs.Empty);
                                                   }
                                                   else
                                                   {
                                                       if (showHintIsRaised || !IsPassTurnModeActive)
                                                       {
                                                           // The build phase timer is forced to zero; Update
                                                           // hides the button whenever that timer reads zero or
                                                           // less.
                                                           this.stopWatchService.ForceTimerUpdate(TimerId.BuildPhaseTimer, TimeSpan.Zero);
                                                           showHintIsRaised = false;
                                                       }
                                                       else
                                                       {
                                                           showHintIsRaised = true;
                                                           var hint = TutorialStringFactory.DoneHint();
                                                           if (this.ShowHint != null)
                                                               this.ShowHint(this, hint);
                                                       }
			                                       }
              };

            }
        }

        public DoneButtonBehavior(DoneButtonEntity doneButton, ProgressBarEntity progressBarEntity)
        {
            this.doneButton = doneButton;
            this.progressBarEntity = progressBarEntity;
        }

        protected override void Update(TimeSpan gameTime)
        {
            var currentTime = stopWatchService.CurrentTime(TimerId.BuildPhaseTimer);

            // A time above zero means the button should show; zero or less fades it out and hides
            // it.
            var isTimerVisible = (currentTime > TimeSpan.Zero);
            if (isTimerVisible)
            {
                if (!isChangeEnumActive)
                {
                    var timerIsPaused = stopWatchService.IsPausedWhenSlowDown;
                    // A bar with a parent counts as attached; it is detached rather than removed
                    // while paused, and re-added as a child once the stopwatch is no longer
                    // paused.
                    var isTimerReferenced = (this.progressBarEntity.Entity.Parent != null);
                    if (timerIsPaused)
                    {
                        if (isTimerReferenced)
                        {
                            this.Owner.DetachChild(this.progressBarEntity.Name);
                        }
                    }
                    else if (false == isTimerReferenced)
                    {
                        this.Owner.AddChild(this.progressBarEntity.Entity);
                    }

                    // Background choice: pass-turn mode gives pass_button when paused and
                    // pass_button_timer otherwise; outside it, done_button_unlimited when paused
                    // and done_button_timer otherwise.
                    if (this.IsPassTurnModeActive)
                    {
                        if (timerIsPaused)
                        {
                            ChangeEnum(InGameGUI.pass_button, InGameGUI.pass_button_pressed);
                        }
                        else
                        {
                            ChangeEnum(InGameGUI.pass_button_timer, InGameGUI.pass_button_timer_pressed);
                        }
                    }
                    else if (timerIsPaused)
                    {
                        ChangeEnum(InGameGUI.done_button_unlimited, InGameGUI.done_button_unlimited_pressed);
                    }
                    else
                    {
                        ChangeEnum(InGameGUI.done_button_timer, InGameGUI.done_button_timer_pressed);
                    }
                }

                // Fading in is skipped while a swap runs, because ChangeEnum's own chain ends with
                // a fade-in.
                if (!isChangeEnumActive && false == fadeBehavior.IsFadeIn)
                {
                    TaskFactory.CreateActionTask(this.Owner.Scene, () => Owner.IsVisible = true)
                                    .ContinueWith(this.fadeBehavior.CreateFadeInTask()).Run();
                }
            }
            else
            {
                if (this.fadeBehavior.IsFadeIn)
                {
                    this.fadeBehavior.CreateFadeOutTask()
                        .ContinueWith(() => Owner.IsVisible = false).Run();
                }
            }
        }

        private void ChangeEnum(Enum background, Enum backgroundPressed)
        {
            // Nothing happens when the background already matches, so calling this every frame
            // starts a swap only on a real change.
            if (false == doneButton.BackgroundEnum.Equals(background))
            {
                // Raising the flag first stops Update from starting a second swap or a separate
                // fade-in on the next frames.
                this.isChangeEnumActive = true;

                fadeBehavior.CreateFadeOutTask().ContinueWith(() =>
                                                              {
                                                                  doneButton.BackgroundEnum = background;
                                                                  doneButton.BackgroundEnumPressed = backgroundPressed;
                                                                  doneButton.SetBackground(false);
                                                                  Owner.IsVisible = true;
                                                              })
                            .ContinueWith(fadeBehavior.CreateFadeInTask())
                            .ContinueWith(() => isChangeEnumActive = false)
                            .Run();
            }
        }
    }
}
