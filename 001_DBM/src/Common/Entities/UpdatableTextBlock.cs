/*
 * Wraps a text block made by ControlsFactory in a 0.25 s fade and builds tasks that change its
 * text. Those tasks can fade the text out before the change and back in after it.
 */
using System;
using DBM.Factories;
using DBM.Resources;
using WaveEngine.Common.Graphics;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Extensions.ITasks;

namespace DBM.Common.Entities
{
    public class UpdatableTextBlock : BaseDecorator
    {
        TextDrawableBlock textBlock;

        FadeBehavior fadeBehavior;

        public TextDrawableBlock TextBlock { get { return this.textBlock; } }

        public UpdatableTextBlock (float x, float y, Type layerType, float localDrawOrder, float scale = 1f, bool isGoldColor = false, Fonts fontType = Fonts.arcadepix)
        {
            // Gold or white text, chosen once at construction.
            Color color = isGoldColor ? CustomColors.GoldColor : CustomColors.White;

            this.textBlock = ControlsFactory.CreateTB (x, y, layerType, fontType, color, scale, localDrawOrder);
            this.textBlock.Text = string.Empty;

            // The wrapper shares the text block's own entity, so the fade is added to that entity.
            this.entity = this.textBlock.Entity;

            // fade In and fade out
            this.fadeBehavior = new FadeBehavior (System.TimeSpan.FromSeconds (0.25));

            this.entity.AddComponent (this.fadeBehavior);
        }

        public ITask CreateUpdateTask (string newText, bool fadeEffect = true, System.Action<TextDrawableBlock> aditionalAction = null)
        {
            // The text is compared when the task is built, not when it runs; equal text gives an
            // empty task.
            if (newText != this.textBlock.Text)
            {
                // Both fade tasks are created here, but each one runs only when fadeEffect is
                // true.
                return TaskFactory.ContinueIfCondition (
                    TaskFactory.ContinueWith (TaskFactory.CreateConditionTask (this.entity.Scene, () => fadeEffect, fadeBehavior.CreateFadeOutTask ()),
                                  () =>
                                  {
                                      // Skips the change if the block's entity was disposed before
                                      // this step runs.
                                      if (!this.textBlock.Entity.IsDisposed)
                                      {
                                          // Visibility is forced on before the new text and the
                                          // optional extra action are applied.
                                          this.textBlock.IsVisible = true;
                                          this.textBlock.Text = newText;

                                          if (aditionalAction != null)
                                          {
                                              aditionalAction (this.textBlock);
                                          }
                                      }
                                  }),
                    () => fadeEffect, fadeBehavior.CreateFadeInTask ());
            }
            return TaskFactory.CreateEmptyTask (this.entity.Scene);
        }
    }
}
