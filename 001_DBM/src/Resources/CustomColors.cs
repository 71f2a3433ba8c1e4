using System;
using System.Linq;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using WaveEngine.Common.Graphics;

namespace DBM.Resources
{
    public class CustomColors
    {
        /// <summary>
        /// Gets the white color.
        /// </summary>
        /// <value>The white color.</value>
        public static readonly Color White = Color.White;

        /// <summary>
        /// the text shadow color.
        /// </summary>
        /// <value>The text shadow color.</value>
        public static readonly Color TextShadow = Color.Black;

        /// <summary>
        /// Gets the gold color.
        /// </summary>
        /// <value>The gold color.</value>
        public static readonly Color GoldColor = new Color("#cdb15f");
        /// <summary>
        /// The Pistachio Color
        /// </summary>
        public static readonly Color PistachioColor = new Color("#bfca7a");

        /// <summary>
        /// The side panels color
        /// </summary>
        public static readonly Color SidePanelsBackColor = new Color("#180a18");

        public static readonly Color LoadingBg = new Color("#270000");

        public static readonly Color TutorialBg = new Color("#e2bc54");

        /// <summary>
        /// Cleric boss color
        /// </summary>
        public static readonly Color Cleric_Boss_Color = new Color("#34495c");

        /// <summary>
        /// Fighter boss treasure color
        /// </summary>
        public static readonly Color Fighter_Boss_Color = new Color("#5e2a2f");

        /// <summary>
        /// Mage boss treasure color
        /// </summary>
        public static readonly Color Mage_Boss_Color = new Color("#52506a");

        /// <summary>
        /// Thief boss treasure color
        /// </summary>
        public static readonly Color Thief_Color = new Color("#74635d");

        /// <summary>
        /// Gets the treasure color for a boss.
        /// </summary>
        /// <returns>The boss treasure color.</returns>
        /// <param name="boss">Boss.</param>
        public static Color GetBossTreasureColor(Boss boss)
        {
            Color result;
            // The checks run in a fixed order: Cleric, Fighter, Mage, Thief. A boss holding
            // several treasure types gets the color of the first one found.
            if (boss.Treasures.Contains(CardInfo.TreasureTypes.Cleric))
            {
                result = CustomColors.Cleric_Boss_Color;
            }
            else if (boss.Treasures.Contains(CardInfo.TreasureTypes.Fighter))
            {
                result = CustomColors.Fighter_Boss_Color;
            }
            else if (boss.Treasures.Contains(CardInfo.TreasureTypes.Mage))
            {
                result = CustomColors.Mage_Boss_Color;
            }
            else if (boss.Treasures.Contains(CardInfo.TreasureTypes.Thief))
            {
                result = CustomColors.Thief_Color;
            }
            else
            {
                // A boss whose treasures hold none of the four types throws rather than falling
                // back to a default color. An empty treasure list also lands here.
                throw new InvalidOperationException("Unknown treasure type");
            }

            return result;
        }

		/// <summary>
		/// Gets the RTF color string.
		/// </summary>
		/// <returns>The RTF color string.</returns>
		/// <param name="text">Text.</param>
		/// <param name="color">Color.</param>
		/// <param name="upperCase">If set to <c>true</c> upper case.</param>
		public static string GetRTFColorString(string text, Color color, bool upperCase = false)
		{
			if (upperCase) 
			{
				// Uses the invariant culture so the result does not change with the device locale.
				text = text.ToUpperInvariant ();
			}

			return string.Format (@"<rtf Foreground=""{0}"">{1}</rtf>", color.ToHexColorCode(), text);
		}

		/// <summary>
		/// Removes the RTF color in the text.
		/// </summary>
		/// <returns>The RTF color string.</returns>
		/// <param name="text">Text.</param>
		public static string GetPlainRTFColorString(string text)
		{
			// Strips every angle-bracket tag, not only rtf ones. A '<' with no closing '>' is left
			// in place.
			return System.Text.RegularExpressions.Regex.Replace (text, "<[^>]+>", string.Empty);
		}

		/// <summary>
		/// Count the real number of letters of a text elminating tokens positions
		/// </summary>
		/// <returns>The text not format.</returns>
		/// <param name="text">Text.</param>
		public static int CountTextNotFormat(string text)
		{
			// Assumes 34 markup characters per colored span: 12 for the rtf tags and 22 for the
			// Foreground attribute.
			int markupSize = 12 + 22; //rtf + foreground
			char[] separator = new char[]{'#'};
			// Every '#' in the text counts as one span. Text with no '#' splits into one part, so
			// its full length is returned. Text with two '#' splits into three parts, so the
			// result is Length - 68.
			string[] textSeparator = text.Split (separator);
			return text.Length - markupSize * (textSeparator.Length - 1);
		}
    }
}
