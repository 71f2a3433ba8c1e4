/*
 * Builds the task sequences that move the hero card through the dungeon: getting it ready to
 * enter, moving it between room slots, the death jump and the attack on the boss. Each method
 * combines tasks from the movement, fade and scale effect behaviors with sound tasks, runs them in
 * parallel and chains them with ContinueWith. previousSlot records the slot whose top room is
 * currently scaled in. Moving to a new slot scales the old one out, and scaling out every slot
 * clears it. Durations are multiplied by the game speed setting, which is read from the catalog
 * each time a task is built.
 */
using System;
using System.Collections.Generic;
using DBM.Common.Entities;
using static DBM.Resources.Audio;
using DBM.Scenes.GamePlay.Components;
using DBM.Scenes.GamePlay.Entities;
using DBM.Services;
using DBM.Common.Components;
using DBMGameProject.Storage;
using WaveEngine.Common.Math;
using WaveEngine.Components;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace DBM.Common.Components
{
    /// <summary>
    /// Class HeroCrossingBehavior. Behavior to apply cross-room animations for the hero in the dungeon
    /// </summary>
    public class HeroCrossingBehavior : Component
    {
        private const float JUMP_YAXIS_DISTANCE = 50;
        /// <summary>
        /// Base duration in seconds, multiplied by GameSettings.GetSpeed(); with a speed of 0.5 a
        /// move lasts 0.5 s.
        /// </summary>
        private float ANIMATION_SECONDS = 1.0f;

        #region Dependencies
        [RequiredComponent] MovementBehavior movementBehavior;
        [RequiredComponent] FadeBehavior fadeBehavior;
        [RequiredComponent] ScaleEffectBehavior scaleEffectBehavior;
        private AudioService audioService;
        private CardAssetService cardAssetService;
        /// <summary>
        /// The slot whose top room was last scaled in, or null when there is none.
        /// </summary>
        private CardStackSlotComponent previousSlot;
        #endregion

        Scene scene;

        /// <summary>
        /// Gets or sets the room if the the dungeon
        /// </summary>
        /// <value>The DungeonFrameEntity</value>
        public DungeonFrameEntity DungeonFrameEntity { get; set; }

        public HeroCrossingBehavior()
        {
            this.audioService = WaveServices.GetService<AudioService>();
            this.cardAssetService = WaveServices.GetService<CardAssetService>();
        }

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();
            // The scene is cached here for the task factory calls below, which all need it.
            this.scene = Owner.Scene;
        }

        /// <summary>
        /// Creates a task to prepare the hero who is going the cross the room
        /// </summary>
        /// <returns>The initial task</returns>
        public ITask PrepareToEnterDungeon()
        {
            // If the hero is already scaled in, no preparation is needed, and an empty task keeps
            // the caller's chain usable.
            if (!this.scaleEffectBehavior.IsScaleIn)
            {
                TimeSpan time = TimeSpan.FromSeconds(ANIMATION_SECONDS * Catalog.GetItem<GameSettings>().GetSpeed());
                // Moves the hero to X 0 and Y -30 and scales it in at the same time; the task
                // finishes when all three finish.
                return TaskFactory.CreateParallelTasks(scene,
                    movementBehavior.CreateXMovementTask(0, time, true, new CubicEase()),
                    movementBehavior.CreateYMovementTask(-30f, time, true, new CubicEase()),
                    this.scaleEffectBehavior.CreateScaleInTask()
                ).WaitAll();
            }
            else
            {
                return TaskFactory.CreateEmptyTask(scene);
            }
        }

        /// <summary>
        /// Moves the hero to slot.
        /// </summary>
        /// <returns>The hero to slot.</returns>
        /// <param name="hero">Hero.</param>
        /// <param name="slot">Slot.</param>
        public ITask MoveHeroToSlot(HeroCardEntity hero, CardStackSlotComponent slot)
        {
            // This check runs when the method is called, but previousSlot only changes when the
            // returned task runs, so two calls made before either task runs both pass it.
            if (this.previousSlot == slot)
            {
                return TaskFactory.CreateEmptyTask(scene);
            }

            return TaskFactory.CreateTask(scene, () =>
            {
                ITask onCompletedSound = TaskFactory.CreateEmptyTask(scene);
                List<ITask> movements = new List<ITask>();
                if (this.previousSlot != null)
                {
                    // The previous room scales out in parallel with the new room scaling in.
                    movements.Add(this.previousSlot.CreateScaleOutTopRoomTask());
                }

                if (slot != null)
                {
                    this.previousSlot = slot;

                    movements.Add(slot.CreateScaleInTopRoomTask());

                    Transform2D slotTransform = slot.Owner.FindComponent<Transform2D>();
                    // The movement and its sound are added only if the hero is not already at the
                    // slot's position. The target Y is 30 less than the slot's Y, which matches
                    // the -30 used in PrepareToEnterDungeon.
                    if (hero.Transform2D.Position != slotTransform.Position)
                    {
                        TimeSpan time = TimeSpan.FromSeconds(ANIMATION_SECONDS * Catalog.GetItem<GameSettings>().GetSpeed());
                        movements.Add(movementBehavior.CreateXMovementTask(slotTransform.X, time, false, new CubicEase()));
                        movements.Add(movementBehavior.CreateYMovementTask(slotTransform.Y - 30f, time, false, new CubicEase()));
                        movements.Add(this.scaleEffectBehavior.CreateScaleInTask());
                        movements.Add(this.PlaySoundTask(Sfx.char_hero_move));
                    }

                    // The room sound is looked up now, but both sounds play only after every
                    // movement has finished.
                    Sfx sound = this.cardAssetService.GetRoomSound(slot.LogicSlot.TopRoom);
                    onCompletedSound = onCompletedSound.ContinueWith(() =>
                    {
                        this.PlaySoundTask(Sfx.char_hero_move).Run();
                        this.PlaySoundTask(sound).Run();
                    });
                }

                // With a null slot, only the scale-out of the previous room runs before the empty
                // sound task.
                return TaskFactory.CreateParallelTasks(scene, movements).WaitAll()
                    .ContinueWith(onCompletedSound);
            });
        }
        /// <summary>
        /// Wraps a one-shot sound in a task so it can be added to parallel lists and chains.
        /// </summary>
        public ITask PlaySoundTask(Sfx sound)
        {
			return TaskFactory.CreateActionTask(scene, () =>
			{
				this.audioService.Play(sound, false);
			});
        }

        /// <summary>
        /// Creates a task to make the death animation for the hero
        /// </summary>
        /// <returns>The initial task</returns>
        public ITask JumpAndFade()
        {
            // The jump moves the hero by -200 on Y, four times JUMP_YAXIS_DISTANCE, over 0.5 s
            // scaled by speed while the death sound plays. After that, every top room scales out
            // while the hero fades and moves by 400 on Y over 0.7 s scaled by speed.
            TimeSpan jumpTime = TimeSpan.FromSeconds(0.5 * Catalog.GetItem<GameSettings>().GetSpeed());
            TimeSpan fadeTimeBeforeJumpTime = TimeSpan.FromSeconds(0.7 * Catalog.GetItem<GameSettings>().GetSpeed());
            //JUMP
            ITask jump = TaskFactory.AndParallely(
                movementBehavior.CreateYMovementTask(-JUMP_YAXIS_DISTANCE * 4, jumpTime, true, new CircleEase() { EasingMode = EasingMode.EaseOut }),
                    PlaySoundTask(Sfx.char_hero_death)
                ).WaitAll();
            //FADE
            return TaskFactory.ContinueWith(jump,
                ScaleOutAllSlotsTopRoom(),
                fadeBehavior.CreateFadeOutTask(fadeTimeBeforeJumpTime),
                this.movementBehavior.CreateYMovementTask(JUMP_YAXIS_DISTANCE * 8, fadeTimeBeforeJumpTime, true, new CircleEase() { EasingMode = EasingMode.EaseIn })).WaitAll();
        }

        /// <summary>
        /// Creates a task to make the attack animation to the boss character
        /// </summary>
        /// <returns>The initial task</returns>
        public ITask MoveToBossAndFade()
        {
            // Needs DungeonFrameEntity and its boss character to be set. The hero moves to the
            // boss's position, with X eased out and Y eased in, and then fades while the attack
            // sound plays.
            Vector2 bossCharacterPos = this.DungeonFrameEntity.BossCharacter.FindComponent<Transform2D>().Position;
            TimeSpan time = TimeSpan.FromSeconds(0.5f * Catalog.GetItem<GameSettings>().GetSpeed());
            //MOVE TO THE BOSS CHARACTER
            ITask attack = TaskFactory.CreateParallelTasks(scene,
                ScaleOutAllSlotsTopRoom(),
                this.PlaySoundTask(Sfx.char_hero_move),
                movementBehavior.CreateXMovementTask(bossCharacterPos.X, time, false, new CubicEase() { EasingMode = EasingMode.EaseOut }),
                movementBehavior.CreateYMovementTask(bossCharacterPos.Y, time, false, new CubicEase() { EasingMode = EasingMode.EaseIn })
            ).WaitAll();
            //THEN FADE
            return TaskFactory.ContinueWith(
                attack,
                this.fadeBehavior.CreateFadeOutTask(time),
                this.PlaySoundTask(Sfx.char_hero_attack)
            ).WaitAll();
        }

        private ITask ScaleOutAllSlotsTopRoom()
        {
            List<ITask> movements = new List<ITask>();
            // Every slot scales out, whichever one is current.
            foreach (CardStackSlotComponent slot in this.DungeonFrameEntity.Slots)
            {
                movements.Add(slot.CreateScaleOutTopRoomTask());
            }

            return TaskFactory.ContinueWith(TaskFactory.CreateParallelTasks(scene, movements).WaitAll(),
                () =>
                {
                    // previousSlot is cleared only after all the scale-outs finish, so a later
                    // MoveHeroToSlot to the same slot is not skipped.
                    this.previousSlot = null;
                });
        }
    }
}
