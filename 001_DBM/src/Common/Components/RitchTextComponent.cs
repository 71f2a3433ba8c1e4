/*
 * Sets the text of an updatable text block, breaking it into lines that fit the block's width and
 * centering the block on its entity's origin. The width is captured once at initialization.
 * SetText wraps the message and repositions the block before handing the text to the block's
 * update task.
 */
using DBM.Common.Entities;
using DBM.Factories;
using WaveEngine.Common.Math;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace DBM.Common.Components
{
    /// <summary>
    /// This component serves to manage the RichtText of the Entity
    /// </summary>
    public class RitchTextComponent : Component
    {
        private const float lineSpacing = 6f;
        
        private UpdatableTextBlock updatableTextBlock;
        private Vector2 blockSize;

        public ITask SetText(string text, bool fadeInEffect = true)
        {
            return this.updatableTextBlock.CreateUpdateTask(this.AlocateNewText(text), fadeInEffect);
        }

        public ITask CleanText(bool fadeInEffect = true)
        {
            return this.updatableTextBlock.CreateUpdateTask(string.Empty, fadeInEffect);
        }

        public RitchTextComponent(UpdatableTextBlock updatableTB) 
        {
            this.updatableTextBlock = updatableTB;
        }
        
        protected override void Initialize()
        {
            base.Initialize();
            if (!this.isInitialized)
            {
                TextDrawableBlock textBlock = this.updatableTextBlock.TextBlock;
                textBlock.LineSpacing = RitchTextComponent.lineSpacing;
                textBlock.TextWrapping = false;
                // Wrapping is switched off on the block because the line breaks come from
                // StringFactory.GetLines, which uses this width.
                this.blockSize = new Vector2(textBlock.Width, textBlock.Height);
            }
        }

        private string AlocateNewText(string newMessage)
        {
            TextDrawableBlock textBlock = this.updatableTextBlock.TextBlock;

            string finalText = string.Empty;
            int numLines = 0;
            newMessage = StringFactory.GetLines(newMessage, this.blockSize.X, out numLines, out finalText);
            Vector2 sizeResult = StringFactory.GetSize(finalText, numLines);

            // The position changes as soon as SetText is called, before the returned task runs.
            Transform2D transform = textBlock.Entity.FindComponent<Transform2D>();
            // Centers the block by offsetting it by half its measured size, shifted by a further 3
            // per line when there are several lines. For a result 60 high with three lines, LocalY
            // is -30 - 9 = -39.
            transform.LocalY = (sizeResult.Y * -0.5f) - (numLines > 1 ? 3f * numLines : 0);
            transform.LocalX = sizeResult.X * -0.5f;
            return newMessage;
        }
    }
}
