/*
 * Queues and shows one player's card-play notifications as bubbles in the gameplay scene, one at a
 * time, alongside a separate "is playing" bubble. ShowCardBubbleNotification picks a bubble type
 * from the card, queues the bubble and asks UpdateBubbleTask for a rebuild. UpdateBubbleTask
 * builds a single task chain. The chain first clears any play bubble still on screen. It then
 * shows the queue head for a fixed time or, if the queue is empty, shows or fades the is-playing
 * bubble according to IsPlayingBubbleActive. The updateTask field and its state keep a second
 * chain from starting while one runs, and the chain re-enters itself to drain the queue.
 */
using DBM.Common.Components;
using DBM.Factories;
using DBM.Scenes.GamePlay.Entities;
using DBM.Scenes.MainMenu.Entities;
using DBM.Services;
using System.Collections.Generic;
using System.Linq;
using TaskFactory = WaveEngine.Extensions.ITasks.TaskFactory;
using WaveEngine.Framework.Services;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using DBMGameModel.Logic;
using WaveEngine.Extensions.ITasks;
using System;
using WaveEngine.Components.Gestures;
using WaveEngine.Framework.Graphics;
using DBM.Resources;

namespace DBM.Scenes.GamePlay
{
    /// <summary>
    /// Each instance serves the single Boss given to its constructor; entity names carry that
    /// player's name so bubbles of different players do not clash when looked up by name.
    /// </summary>
    public class BubblesPlayerEmitter
    {
        /// <summary>
        /// Used both as how long a play bubble stays shown before fading and as the delay paired
        /// with the is-playing bubble's fade after a tap.
        /// </summary>
        private readonly TimeSpan PLAY_BUBBLE_TIME = TimeSpan.FromSeconds(3);
        /// <summary>
        /// Y of the bubble for the first player panel; each further panel adds
        /// DISTANCE_BTW_BUBBLES, see GetYOffset.
        /// </summary>
        private const int TOP_BUBBLE_OFFSET = 168;
        private const int DISTANCE_BTW_BUBBLES = 138;

        private AudioService audioService;
        private GamePlayBaseScene baseScene;
        private Boss fromPlayer;
        /// <summary>
        /// Created once in the constructor and added to the scene; it is shown and hidden through
        /// its show and fade-out tasks rather than removed.
        /// </summary>
        private BubbleEntity isPlayingBubble;
        private bool isPlayingBubbleActive;

        /// <summary>
        /// FIFO queue: the head stays in the list while it is on screen and leaves only after its
        /// fade-out, so new notifications line up behind it.
        /// </summary>
        private List<BubbleEntity> pendingPlayBubbles;
        /// <summary>
        /// Outermost task of the current bubble chain; its TaskState is the guard that blocks a
        /// second chain while one is running.
        /// </summary>
        private ITask updateTask;

        public bool IsPlayingBubbleActive
        {
            get
            {
                return isPlayingBubbleActive;
            }
            set
            {
                // Only a real change asks for a rebuild, and that rebuild is skipped anyway if a
                // chain is still running.
                if (isPlayingBubbleActive != value)
                {
                    this.isPlayingBubbleActive = value;

                    UpdateBubbleTask(false);
                }
            }
        }

        public BubblesPlayerEmitter(Boss fromPlayer, GamePlayBaseScene baseScene)
        {
            this.fromPlayer = fromPlayer;
            this.baseScene = baseScene;
            this.audioService = WaveServices.GetService<AudioService>();

            this.pendingPlayBubbles = new List<BubbleEntity>();

            this.isPlayingBubble = BubblesFactory.CreateIsPlayingBubble("IsPlayingBubble_" + fromPlayer.Name);
            // A tap fades the is-playing bubble out together with a PLAY_BUBBLE_TIME delay, then
            // asks for a rebuild so the display matches the current flag and queue.
            this.isPlayingBubble.TouchGestures.TouchTap += (object o, GestureEventArgs e) =>
            {
                TaskFactory.ContinueWith(
                   TaskFactory.Delay(isPlayingBubble.FadeBehavior.CreateFadeOutTask(), PLAY_BUBBLE_TIME),
                   () =>
                   {
                       UpdateBubbleTask(false);
                   }).Run();
            };
            this.baseScene.EntityManager.Add(isPlayingBubble);
        }

        private int GetYOffset(int playerIndex)
        {
            // Example: panel index 0 gives 168, and index 2 gives 168 + 2 * 138 = 444.
            return TOP_BUBBLE_OFFSET + playerIndex * DISTANCE_BTW_BUBBLES;
        }

        public BubbleEntity ShowCardBubbleNotification(ILogicCard card, IEnumerable<Boss> againstPlayers = null)
        {
            // Every play bubble of this player shares this name, which is how UpdateBubbleTask
            // finds the one still on screen and clears it.
            var bubbleName = "PlayBubble_" + fromPlayer.Name;
            var withAudio = true;
            BubbleEntity playBubble;
            var bubbleType = this.GetBubbleTypeForCard(card);
            // Null and empty target lists both give the plain bubble; only a non-empty list builds
            // the against-players variant.
            if (againstPlayers == null || againstPlayers.Count() == 0)
            {
                playBubble = BubblesFactory.CreatePlayBubble(
                            bubbleName,
                            bubbleType,
                            withAudio);
            }
            else
            {
                playBubble = BubblesFactory.CreatePlayAgainstBubble(
                            bubbleName,
                            bubbleType,
                            againstPlayers,
                            withAudio);
            }
            // The bubble is only queued here and joins the entity manager when its turn comes in
            // the chain, so the returned entity is not yet in the scene.
            this.pendingPlayBubbles.Add(playBubble);
            this.UpdateBubbleTask(false);
            
            return playBubble;
        }

        private BubbleEntity.BubbleTypes GetBubbleTypeForCard(ILogicCard card)
        {
            if (card is Spell)
            {
                return BubbleEntity.BubbleTypes.PlaySpell;
            }
            else if (card is Item)
            {
                return BubbleEntity.BubbleTypes.PlayItem;
            }

            // Any card that is neither Spell nor Item falls through to the room-ability type, and
            // so does null, since the is tests are false for it.
            return BubbleEntity.BubbleTypes.PlayRoomAbility;
        }

        private void UpdateBubbleTask(bool fromRunningTask)
        {
            // Outside calls start a chain only when none exists or the last one has finished. The
            // chain's own final step passes true, because at that moment updateTask is still
            // running. Any other call made during a run does nothing.
            if (fromRunningTask || this.updateTask == null || this.updateTask.TaskState == TaskState.Finished)
            {
                // The offset is read once per chain, so a change of panel index only shows from
                // the next rebuild.
                var yOffset = this.GetYOffset(baseScene.GetPlayerPanelIndex(fromPlayer));
                var bubbleName = "PlayBubble_" + fromPlayer.Name;
                var entityManager = this.baseScene.EntityManager;
                // First step of every chain. The Find sits inside the lambda, so it sees whatever
                // play bubble is in the scene when the factory calls it, then fades that bubble
                // and removes it.
                this.updateTask =
                    TaskFactory.CreateTask(baseScene, () =>
                    {
                        var previousBubble = entityManager.Find<BubbleEntity>(bubbleName);
                        if (previousBubble != null)
                        {
                            return TaskFactory.ContinueWith(
                                    previousBubble.FadeBehavior.CreateFadeOutTask(),
                                    () => 
                                    {
                                        entityManager.Remove(previousBubble);
                                    });
                        }
                        return TaskFactory.CreateEmptyTask(baseScene);
                    });

                // A queued bubble wins over the is-playing bubble. The chain hides the is-playing
                // bubble, then adds the head and plays the card sound, shows it and holds it for
                // PLAY_BUBBLE_TIME. It then fades the head and removes it from the scene and the
                // queue, and finally rebuilds with true to show the next one or settle the
                // is-playing state.
                if (this.pendingPlayBubbles.Count > 0)
                {
                    var nextPlayBubble = this.pendingPlayBubbles[0];
                    nextPlayBubble.Transform2D.LocalY = yOffset;

                    this.updateTask = TaskFactory.ContinueWith(
                        TaskFactory.ContinueWith(
                        TaskFactory.Delay(
                            TaskFactory.ContinueWith(
                                TaskFactory.ContinueWith(
                                    TaskFactory.ContinueWith(this.updateTask,
                                            this.isPlayingBubble.FadeBehavior.CreateFadeOutTask()),
                                        () =>
                                        {
                                            entityManager.Add(nextPlayBubble);
                                            audioService.Play(Audio.Sfx.sfx_activatecard, false);
                                        }),
                                    nextPlayBubble.CreateShowTask()),
                                    PLAY_BUBBLE_TIME),
                                    nextPlayBubble.FadeBehavior.CreateFadeOutTask()),
                                () =>
                                {
                                    entityManager.Remove(nextPlayBubble);
                                    this.pendingPlayBubbles.Remove(nextPlayBubble);
                                    this.UpdateBubbleTask(true);
                                });
                }
                else if (this.isPlayingBubbleActive)
                {
                    isPlayingBubble.Transform2D.LocalY = yOffset;

                    this.updateTask = TaskFactory.ContinueWith(this.updateTask,
                        this.isPlayingBubble.CreateShowTask());
                }
                else
                {
                    this.updateTask = TaskFactory.ContinueWith(this.updateTask,
                        this.isPlayingBubble.FadeBehavior.CreateFadeOutTask());
                }

                // The chain is copied to a local so the wrapping lambda returns the chain, not the
                // field that the next line overwrites with the wrapper itself.
                var bubbleTask = this.updateTask;
                this.updateTask = TaskFactory.CreateTask(this.baseScene, () => bubbleTask);
                this.updateTask.Run();
            }
        }
    }
}
