/*
 * Shows text labels in which every other word is colored gold, and image buttons whose text can be
 * forced to upper case. SetTex builds the colored label text word by word and SetButton handles
 * the upper-casing; both add their entity to the scene and return it. nextPosition hands out
 * points on a two-column grid, keeping its cursor in fields between calls.
 */
using DBM.Common;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Resources;
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.UI;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.UI;
using AtlasResources = DBM.Resources.Atlas;

namespace DBM.Scenes.Test
{
	/// <summary>
	/// Test scene for labels and image buttons.
	/// </summary>
	public class LabelTestScene : DBMBaseScene
	{
           protected override void CreateScene()
        {
            base.CreateScene();

            this.BackgroundColor = Color.CornflowerBlue;

            // Labels are stacked 50 units apart at x = 400; scale 1 for the first pair and 2 for
            // the second.
            SetTex("AAA BBB", true, 1, new Vector2(400, 50));
            SetTex("aaa bbb", false, 1, new Vector2(400, 100));

            SetTex("AAA bbb CCC DDD", true, 2, new Vector2(400, 150));
            SetTex("aaa bbb CCC ddd", false, 2, new Vector2(400, 200));


            // Both buttons share the same normal and pressed atlas images and differ only in
            // upper-casing and height.
            SetButton("dsd cvb 45G", true, 3, new Vector2(500, 400), AtlasResources.Common.options_bt, AtlasResources.Common.options_bt_pressed);
            SetButton("dsd CVB 45g", false, 3, new Vector2(500, 600), AtlasResources.Common.options_bt, AtlasResources.Common.options_bt_pressed);

            // Controls
            var backButton = new Button() { BorderColor = Color.White, Text = "back", HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Bottom };
            backButton.Click += (s, e) => { WaveServices.ScreenContextManager.Pop(); };
            this.EntityManager.Add(backButton);
        }

        /// <summary>
        /// Sets the tex.
        /// </summary>
        /// <param name="plainText">The plain text.</param>
        /// <param name="mayus">The mayus.</param>
        /// <param name="scale">The scale.</param>
        /// <param name="position">The position.</param>
        /// <param name="backgroundEnum">The background enum.</param>
        /// <returns>LabelAndBackground.</returns>
        public LabelAndBackground SetTex(string plainText, bool mayus, float scale, Vector2 position, Enum backgroundEnum = null)
        {
            // Each word gets a leading space, so the result always starts with a space: "AAA BBB"
            // becomes a space, gold "AAA", a space, then plain "BBB".
            var modifiedText = string.Empty;
            var i = 0;
            foreach (var word in plainText.Split(' '))
            {
                // Words at even positions (0, 2, 4, ...) are colored. Split on single spaces turns
                // a double space into an empty word, which still counts toward the alternation.
                if (i % 2 == 0)
                {
                    modifiedText += " " + CustomColors.GetRTFColorString(word, CustomColors.GoldColor);
                }
                else
                {
                  modifiedText += " " + word;
                }

                i++;
            }

            // backgroundEnum defaults to null and is passed on unchanged.
            var bg = new LabelAndBackground(position, CustomLayers.BackAlphaLayer, backgroundEnum, scale) {Label = modifiedText};
            this.EntityManager.Add(bg);

            return bg;
        }

        public ButtonWithLabelEntity SetButton(string plainText, bool mayus, float scale, Vector2 position, Enum backgroundEnum, Enum backgroundEnum_pressed)
        {
            // When mayus is true the text is upper-cased with invariant culture before the button
            // is built.
            if (mayus)
            {
                plainText = plainText.ToUpperInvariant();
            }

            // Label text is drawn in the gold color at the given scale.
            var bg = new ButtonWithLabelEntity(position, CustomLayers.BackAlphaLayer, backgroundEnum, backgroundEnum_pressed, CustomColors.GoldColor, scale) { Label = plainText };
            this.EntityManager.Add(bg);

            return bg;
        }

        /// <summary>
        /// Base cell size; each returned point is this multiplied by (column, row).
        /// </summary>
        private Vector2 position = new Vector2(300,70);

        private int index = 1;
        private int cols = 2;
        private int line = 1;

        /// <summary>
        /// Returns the cell for the current cursor, then advances it: (300,70), then (600,70),
        /// after which the cursor wraps to column 1 of row 2 and the next call returns (300,140).
        /// </summary>
        public Vector2 nextPosition()
        {
            var pos = (position * new Vector2(index++,line));
            // Control de columnas
            if (index > cols)
            {
                index = 1;
                line += 1;
            }

            return pos;
        }
	}
}
