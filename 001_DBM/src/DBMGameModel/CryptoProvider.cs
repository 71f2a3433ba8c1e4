/*
 * Turns a byte array into its MD5 digest written as 32 lowercase hex characters, two for each of
 * the hash's 16 bytes.
 */
using System.Security.Cryptography;
using System.Text;

namespace DBMGameModel
{
    public static class CryptoProvider
    {
        public static string GetHashString(byte[] bytes)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(bytes);
                var builder = new StringBuilder();
                foreach (var b in hash)
                {
                    // The x2 format pads each byte to two digits, so 0x0A becomes "0a" and the
                    // string length stays fixed.
                    builder.Append(b.ToString("x2"));
                }

                return builder.ToString();
            }
        }
    }
}
