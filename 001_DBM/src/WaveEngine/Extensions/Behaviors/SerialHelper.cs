using System;
using System.Text;

namespace WaveEngine.Extensions.Behaviors
{
    /// <summary>
    /// Format of the redeem codes: BlockCount blocks of BlockLength characters joined by '-' (XXXX-XXXX-XXXX-XXXX).
    /// </summary>
    public static class SerialHelper
    {
        public const int BlockLength = 4;
        public const int BlockCount = 4;
        public const char Separator = '-';

        /// <summary>Length of a whole code, separators included.</summary>
        public const int KeyTotalLenght = (BlockLength * BlockCount) + BlockCount - 1;

        /// <summary>Splits a code (without separators) into blocks joined by the separator.</summary>
        public static string CreateBlocks(string code)
        {
            var result = new StringBuilder();
            // A length that is not a multiple of BlockLength leaves a short last block:
            // "ABCDEFGHIJ" gives "ABCD-EFGH-IJ". An empty code gives an empty string.
            for (int i = 0; i < code.Length; i += BlockLength)
            {
                if (i > 0)
                {
                    result.Append(Separator);
                }

                result.Append(code, i, Math.Min(BlockLength, code.Length - i));
            }

            return result.ToString();
        }
    }
}
