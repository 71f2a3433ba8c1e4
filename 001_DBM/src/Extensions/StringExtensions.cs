/*
 * Text helpers for layout. Long text can be cut down with an ellipsis, or split at CRLF and then
 * at whitespace into lines no longer than a character limit. Heigth uses that split to estimate
 * the drawn height of text, assuming glyphs 17 units high at scale 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBM.Resources;

namespace DBM.Extensions
{
    public static class StringExtensions
    {
        public static string Truncate(this string text, int length, string ellipsis = "...", bool keepFullWordAtEnd = false)
        {
            // Null or empty input returns an empty string.
            if (text == null || text == string.Empty) return string.Empty;
            if (text.Length <= length) return text;
            text = text.Substring(0, length);
            // For example, "hello world foo" with length 8 is cut to "hello wo", and its last
            // space at index 5 leaves "hello...". The ellipsis is added after the cut, so the
            // result can be longer than length.
            if (keepFullWordAtEnd && text.LastIndexOf(' ') >= 0) text = text.Substring(0, text.LastIndexOf(' '));
            return text + ellipsis;
        }

        static string _newline = "\r\n";

        public static float Heigth(this string text, int width, float spacing = 4, float scale = 1, float marginBottom = 0)
        {
            var tileHeight = 17f * scale;
            // Width divided by glyph height gives the characters allowed per line; at scale 1, a
            // width of 340 allows 20 characters.
            var numLines = text.WordWrap(width / tileHeight).ToList().Count;
            // For example, 3 lines with spacing 4 and scale 1 give 17*3 + 2*(4+4) = 67, plus
            // marginBottom.
            return (tileHeight * numLines) + ((numLines - 1) * ((spacing + 4f) * scale)) + marginBottom;
        }

        public static IEnumerable<string> WordWrap(this string the_string, float length)
        {
            int pos, next;
            List<string> lines = new List<string>();
            // A limit below 1 returns the whole string as a single line.
            if (length < 1)
            {
                lines.Add(the_string);
                return lines;
            }

            for (pos = 0; pos < the_string.Length; pos = next)
            {
                int eol = the_string.IndexOf(_newline, pos);
                if (eol == -1)
                    next = eol = the_string.Length;
                else
                    next = eol + _newline.Length;

                // split long lines
                if (eol > pos)
                {
                    do
                    {
                        int len = eol - pos;
                        // Only segments longer than the limit are split at whitespace.
                        if (len > length)
                            len = BreakLine(the_string, pos, (int)length);
                        lines.Add(the_string.Substring(pos, len));
                        pos += len;
                        // trim
                        while (pos < eol && Char.IsWhiteSpace(the_string[pos]))
                            pos++;
                    } while (eol > pos);
                }
                else lines.Add(_newline); // empty line
            }
            return lines;
        }

        public static int BreakLine(this string text, int pos, int max)
        {
            // find last whitespace in line
            int i = max - 1;

            // Scans back from the last allowed character. For "ab cd" with max 4, it stops on the
            // space at index 2, then steps back past the spaces, so the method returns 2 ("ab").
            while (i >= 0 && !Char.IsWhiteSpace(text[pos + i]))
                i--;

            // If no whitespace found, break at maximum length
            if (i < 0)
                return max;

            // find start of whitespace
            while (i >= 0 && Char.IsWhiteSpace(text[pos + i]))
                i--;

            // return length of text before whitespace
            return i + 1;
        }
    }
}
