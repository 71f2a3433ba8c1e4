/*
 * Produces random placeholder words and lines, estimates the rendered size of a line from fixed
 * per-character metrics, and wraps text while turning words marked with a leading "#" into gold
 * RTF-coloured runs. RndLine builds on RndWord and can emit the "#" markers that GetLines
 * consumes. GetSize takes the longest line that GetLines reports. All randomness comes from
 * WaveServices.Random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBM.Extensions;
using DBM.Resources;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Services;

namespace DBM.Factories
{
    public class StringFactory
    {
        /// <summary>
        /// Per-character width and height used by GetSize. GetLines also uses the uppercase width
        /// as its wrap unit, so changing these values moves both the measured sizes and the wrap
        /// points.
        /// </summary>
        static Vector2 lowerCase = new Vector2(15, 25);
        static Vector2 upperCaseCase = new Vector2(17, 25);
        static Vector2 whiteSpaces = new Vector2(15, 25);
        static Vector2 scaleFactor = new Vector2(1, 1);

        public static string RndWord(int length, bool uppercase = false)
        {
            // The pool holds 35 characters: the lowercase letters and the digits 1–9.
            string chars = "abcdefghijklmnopqrstuvwxyz123456789";
            
            string str = new string(new char[length]
                .Select(c => chars[WaveServices.Random.Next(chars.Length)]).ToArray());

            if (uppercase)
            {
                return str.ToUpperInvariant();
            }

            return str;

        }

        public static string RndLine(int length, bool rndColor = true, bool uppercase = false)
        {
            string ret = string.Empty;
            var rnd = WaveServices.Random;
            while (ret.Length < length)
            {
                // Word lengths are 1–5, since the upper bound is exclusive. The final word is cut
                // so the trimmed line hits the length exactly. For length 8, a 3-letter word gives
                // " abc" (4 characters), a drawn 5 is cut to 4 and gives " abc defg" (9), and
                // trimming yields 8 characters.
                var rndLength = rnd.Next(1, 6);
                if (ret.Length + rndLength > length)
                {
                    rndLength = length - ret.Length;
                }

                var str = RndWord(rndLength);
                if (uppercase) str = str.ToUpperInvariant();
                // When rndColor is set, each word has an even chance of a "#" prefix. That prefix
                // adds to the line length and marks the word for colouring in GetLines.
                if (rndColor && rnd.Next(0, 2) % 2 == 0) str = "#" + str;

                ret = ret + " " + str;
            }

            return ret.TrimStart();
        }

        public static string RndLine(int min, int max, bool uppercase = false, bool rndColor = false)
        {
            string value = string.Empty;
            if (WaveServices.Random != null)
            {
                // The upper bound is exclusive, so the length ranges over min to max minus one.
                // This overload takes uppercase before rndColor and forwards them in the callee's
                // order.
                var length = WaveServices.Random.Next(min, max);
                value = RndLine(length, rndColor, uppercase);
            }
            else
            {
                value = string.Join("a", new List<string>(max));
            }

            return value;
        }

        public static IEnumerable<string> RndLine(int min, int max, int minLines, int maxLines,
            bool uppercase = false, bool rndColor = false)
        {
            List<string> ret = new List<string>();
            for (int i = 0; i < WaveServices.Random.Next(minLines, maxLines); i++)
            {
                ret.Add(RndLine(min, max, uppercase, rndColor));
            }

            return ret;
        }
        /// <summary>
        /// This evaluate the size of the card and return the expected size
        /// But the font have not a definitive height. So Height is not correct calculated.
        /// </summary>
        /// <param name="longestLine"></param>
        /// <param name="numberOfLines"></param>
        /// <param name="scale"></param>
        /// <returns></returns>
        public static Vector2 GetSize(string longestLine, int numberOfLines, float scale = 1f)
        {
            int whiteSpaces = 0, upperCase = 0, lowerCase = 0;

            foreach (var c in longestLine)
            {
                if (c == ' ')
                {
                    whiteSpaces++;
                }
                else if (c.ToString() == c.ToString().ToLowerInvariant()) // LOWERCASE
                {
                    lowerCase++;
                }
                else if (c.ToString() == c.ToString().ToUpperInvariant()) // UPPERCASE
                {
                    upperCase++;
                } // fallback, check if upper or not upper
                else
                {
                    upperCase++;
                }
            }
            // For "Ab c": one uppercase (17), two lowercase (2x15) and one space (15) give a width
            // of 62. The height is 25 per line times numberOfLines.
            var width = (StringFactory.upperCaseCase * new Vector2(upperCase, 0) + StringFactory.lowerCase*new Vector2(lowerCase, 0) +  StringFactory.whiteSpaces *new Vector2(whiteSpaces,0)).X * scaleFactor.X * scale;
            var height = ((upperCase > 0) ? upperCaseCase.Y : StringFactory.lowerCase.Y) * scaleFactor.Y * scale;

            return new Vector2(width, height*numberOfLines);
        }

        /// <summary>
        /// Split a line manually.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="length"></param>
        /// <param name="numberOfLines"></param>
        /// <param name="longestLine"></param>
        /// <returns></returns>
        public static string GetLines(string line, float length, out int numberOfLines, out string longestLine)
        {
            List<string> lines = new List<string>();
            // The wrap width in characters uses the widest (uppercase) glyph. For example, a
            // length of 300 gives 17 characters per line.
            int maxWidthInChar = (int)(length / StringFactory.upperCaseCase.X);

            // Wrapping runs on the text with "#" removed, so markers never count toward line
            // width. The loop below walks the original words in step, through idx, to recover
            // which words were marked.
            var res = line.Replace("#", "").WordWrap(maxWidthInChar);

            int idx = 0;
            var origWords = line.Split(' ');
            foreach (var mod in res)
            {
                string tmp = string.Empty;
                bool prevCanBeColored = false;

                string colorLine = string.Empty;
                foreach (var word in mod.Split(' '))
                {
                    var originalWord = origWords[idx];

                    // Consecutive marked words collect into colorLine and are emitted as one gold
                    // run when an unmarked word follows. For example, "hit #big room" becomes
                    // "hit", then the coloured run "big", then "room".
                    prevCanBeColored = originalWord.StartsWith("#");
                    if (prevCanBeColored)
                    {
                        colorLine = colorLine + " " + originalWord.Substring(1);
                        originalWord = string.Empty;
                    }
                    else
                    {
                        if (colorLine.Length > 0)
                        {
                            // Here goes the setting for a color line
                            tmp = tmp + " " + CustomColors.GetRTFColorString(colorLine.TrimStart(), CustomColors.GoldColor);
                            colorLine = string.Empty;
                        }

                        originalWord = " " + originalWord;
                    }

                    tmp += originalWord;

                    idx++;
                }
                // A marked run that ends the wrapped line is closed here. colorLine is reset for
                // each line, so a run never spans two lines.
                if (prevCanBeColored)
                {
                    // Here goes the setting for a color line
                    tmp = tmp + " " + CustomColors.GetRTFColorString(colorLine.TrimStart(), CustomColors.GoldColor);
                    colorLine = string.Empty;
                }
                // Every line keeps one trailing space, and the lines are joined with CRLF.
                lines.Add(tmp.TrimStart() + " ");
            }
            numberOfLines = lines.Count();
            int slength = int.MinValue;
            longestLine = string.Empty;
            // The longest line is taken from the unmarked wrapped text, so RTF markup does not
            // inflate GetSize. On a tie the first such line is kept.
            foreach (var s in res)
            {
                if (s.Length > slength)
                {
                    longestLine = s;
                    slength = s.Length;
                }
            }

            return string.Join("\r\n", lines);
        }

        


    }
}
