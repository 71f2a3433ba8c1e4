/*
 * Drives the log service by hand. Grid buttons add error, warning or info entries under a random
 * category with a shared running number, list all three logs in a text block, or throw an
 * exception. CreateButton places each button in the next grid cell, using fields that persist
 * between calls.
 */
using DBM.Common;
using DBM.Services.Log;
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.UI;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.UI;

namespace DBM.Scenes.Test
{
    /// <summary>
    /// Test scene for writing and reading log entries.
    /// </summary>
    public class LogTestScene : DBMBaseScene
    {
        /// <summary>
        /// Cell spacing: buttons are placed at multiples of 210 horizontally and 80 vertically.
        /// </summary>
        private int xOffset = 210;
        private int yOffset = 80;

        private int xIndex = 0;
        private int yIndex = 0;
        /// <summary>
        /// Compared with &gt;, so a row holds five buttons (indices 0 to 4) before wrapping.
        /// </summary>
        private int cols = 4;

        // UI
        private TextBlock text;

        /// <summary>
        /// Creates the scene.
        /// </summary>
        protected override void CreateScene()
        {
            base.CreateScene();

            this.BackgroundColor = Color.CornflowerBlue;

            // Controls
            int counter = 0;
            
            this.text = new TextBlock()
            {
                Width = WaveServices.ViewportManager.VirtualWidth * 0.7f,
                Height = WaveServices.ViewportManager.VirtualHeight * 0.3f,
                TextAlignment = TextAlignment.Left,
                TextWrapping = true,
                Margin = new Thickness(100, 400, 0, 0),
                Text = string.Empty
            };
            this.EntityManager.Add(this.text);

            // Buttons
            CreateButton("AddErr").Click += (o, e) => { LogService.Instance.LogError((LogCategory)WaveServices.Random.Next(0, 4), string.Format("I am {0} Error :-(", counter++)); };
            // The category is a random cast of Next(0, 4); the running number is shared with the
            // other add buttons.
            CreateButton("AddWarn").Click += (o, e) => { LogService.Instance.LogWarning((LogCategory)WaveServices.Random.Next(0, 4), string.Format("I am {0} Warning :-(", counter++)); }; 
            CreateButton("AddInf").Click += (o, e) => { LogService.Instance.LogInfo((LogCategory)WaveServices.Random.Next(0, 4), string.Format("I am {0} Info :-(", counter++)); };
            
            // Rebuilds the whole text on each click: error, warning and info lists in that order,
            // each under its own heading, one entry per line.
            CreateButton("ShowAll").Click += (o, e) =>
            {
                var info = string.Empty;

                info += "Errs \n";
                foreach (var s in LogService.Instance.GetErrorList())
                {
                    info += s + "\n";
                }

                info += "\nWarnings \n";
                foreach (var s in LogService.Instance.GetWarningList())
                {
                    info += s + "\n";
                }

                info += "\nInfos \n";
                foreach (var s in LogService.Instance.GetInfosList())
                {
                    info += s + "\n";
                }

                // this.text is read when the click happens, so the output goes to the block
                // assigned last, the one that starts as "Info".
                this.text.Text = info;
            };
            
            // Throws an Exception straight out of the click handler; nothing in this scene catches
            // it.
            CreateButton("Crash APP").Click += (o, e) => { throw new Exception("Send to Ubertesters"); };            

            // Init text
            this.text = new TextBlock()
            {
                Width = WaveServices.ViewportManager.VirtualWidth * 0.7f,
                Height = WaveServices.ViewportManager.VirtualHeight * 0.3f,
                TextAlignment = TextAlignment.Left,
                TextWrapping = true,
                Margin = new Thickness(100, 400, 0, 0),
                Text = "Info"
            };
            // Added on top of the first block at the same margin and size.
            this.EntityManager.Add(this.text);

            var backButton = new Button() { BorderColor = Color.White, Text = "back", HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Bottom };
            backButton.Click += (s, e) => { WaveServices.ScreenContextManager.Pop(); };
            this.EntityManager.Add(backButton);
        }

        /// <summary>
        /// Specific Button Creator for the grid
        /// </summary>
        private Button CreateButton(string label)
        {
            var button = new Button();
            button.Text = label;
            button.Width = 200;
            // Margin is offset times (index + 1): the first button sits at (210, 80), the second
            // at (420, 80).
            button.Margin = new Thickness(this.xOffset + this.xOffset * this.xIndex, this.yOffset + this.yOffset * this.yIndex, 0, 0);
            this.EntityManager.Add(button);

            // Move to next square 
            this.xIndex++;
            // With the five buttons created here, xIndex reaches 5 after the last one and wraps,
            // so all five share the first row at y = 80.
            if (this.xIndex > this.cols)
            {
                this.xIndex = 0;
                this.yIndex++;
            }

            return button;
        }
    }
}
