/*
 * Shows a floating heart that displays a health change over a target entity. The constructor
 * builds a transparent HeartEntity child carrying AnimationUI and a MovementBehavior.
 * CreateHeartDecrementTask returns, without running it, a task that first places the heart just
 * above the target. It then runs the sound, the heart's damage update, a delayed fade-out and an
 * upward move together, and finishes when all four end.
 */
namespace DBM.Scenes.GamePlay.Entities
{
    using System;
    using System.Runtime.Serialization;
    using DBM.Common;
    using DBM.Resources;
    using DBM.Scenes.GamePlay.Components;
    using DBM.Services;
    using WaveEngine.Common;
    using WaveEngine.Common.Math;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Animation;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Services;
    using DBM.Common.Layers;

    [DataContract]
    public class HeartDecrementEmitter : BaseDecorator
    {
        /// <summary>
        /// The start is target Y - 20 (120 - 140) and the end is target Y - 140, so the heart rises
        /// 120 units.
        /// </summary>
        private const int TRANS_HEART_ALTITUDE = 140;
        /// <summary>
        /// The fade takes 1.3 × 0.2 = 0.26 s and starts after 1.3 × 0.8 = 1.04 s, so it ends at 1.3
        /// s together with the movement.
        /// </summary>
        private const float TRANS_HEART_ANIM_SECONDS = 1.3f;
        private const float FADE_ANIM_TIME_RATIO = 0.2f;

        private HeartEntity heartTransparent;
        private AudioService audioService;
        private MovementBehavior movementBehavior;

        public HeartDecrementEmitter()
        {
            this.audioService = WaveServices.GetService<AudioService>();

            this.entity = new Entity("HeartDecrementEmitter")
                .AddComponent(new Transform2D()
                    {
                        DrawOrder = -4
                    });


            // Passes hideValue int.MaxValue and a 0.26 s fade time; isHidden keeps its default, so
            // the heart starts at opacity 0.
            this.heartTransparent = new HeartEntity(new Vector2(0, 0), CustomLayers.SpellBattleLayer,Atlas.InGameGUI.health_hero_trans_icon, null, localDrawOrder:-0.01f,hideValue:int.MaxValue,fadeTime:TRANS_HEART_ANIM_SECONDS * FADE_ANIM_TIME_RATIO);
            this.heartTransparent.HeartControlComponent.DoTextFadeAnimation = false;
            // Kept in a field so each task can create a new Y movement on it.
            this.movementBehavior = new MovementBehavior();
            this.heartTransparent.Entity
                .AddComponent(new AnimationUI())
                .AddComponent(this.movementBehavior);

            this.entity.AddChild(this.heartTransparent.Entity);
        }

        /// <summary>
        /// The caller must run the returned task. The heart's draw order is set 0.00001 above the
        /// target's and its scale is copied, so it matches the target's size.
        /// </summary>
        public ITask CreateHeartDecrementTask(Transform2D entityTransform,int healthDecrement)
        {
            //Healt decrement is negative
            DBMBaseScene gameScene = this.entity.Scene as DBMBaseScene;

            var task = TaskFactory.CreateActionTask(gameScene, () =>
                {
                    //Reset Heart Decrements
                    this.heartTransparent.Transform2D.Position = entityTransform.Position + new Vector2(0, 120 - TRANS_HEART_ALTITUDE); //Show heart above entity
                    this.heartTransparent.Transform2D.DrawOrder = entityTransform.DrawOrder + 0.00001f;
                    this.heartTransparent.Transform2D.Scale = entityTransform.Scale;
                    this.heartTransparent.Transform2D.Opacity = 0.001f;
                })
                .ContinueWith(() => this.PlayHeartDecrementSoundTask(healthDecrement),
                              () => this.heartTransparent.HeartControlComponent.UpdateDamageTask(healthDecrement),
                              () => TaskFactory.CreateWaitTask(gameScene, TimeSpan.FromSeconds(TRANS_HEART_ANIM_SECONDS * (1 - FADE_ANIM_TIME_RATIO))).ContinueWith(this.heartTransparent.FadeBehavior.CreateFadeOutTask()),
                              () => this.movementBehavior.CreateYMovementTask(entityTransform.Y - TRANS_HEART_ALTITUDE, TimeSpan.FromSeconds(TRANS_HEART_ANIM_SECONDS), true, new CubicEase()))
                                   .WaitAll();

            return task;
        }

        public ITask PlayHeartDecrementSoundTask(int healthDecrement)
        {
            return TaskFactory.CreateActionTask(this.entity.Scene, () =>
                {
                    // Positive values play the buff sound; zero and negative values play the hurt
                    // sound.
                    if (healthDecrement > 0)
                    {
                        this.audioService.Play(DBM.Resources.Audio.Sfx.sfx_spell_buff, false);
                    }
                    else
                    {
                        this.audioService.Play(DBM.Resources.Audio.Sfx.char_hero_hurt, false);
                    }
                });
        }
    }
}
