/*
 * Hashes text to a lowercase hex SHA-512 string.
 */
using System.Security.Cryptography;
using System.Text;

namespace Core.Helpers
{
    public static class EncryptionHelper
    {
        /// <summary>
        /// Hex SHA-512 of the UTF-8 bytes of the text, lowercase.
        /// </summary>
        public static string EncryptSha512(string text)
        {
            using (var sha512 = SHA512.Create())
            {
                // A null text hashes the same as an empty one.
                var hash = sha512.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                // The capacity is 128 characters because SHA-512 gives 64 bytes, two hex digits
                // each.
                var builder = new StringBuilder(hash.Length * 2);
                // The "x2" format pads to two digits, so byte 10 becomes "0a" and not "a".
                foreach (var b in hash)
                    builder.Append(b.ToString("x2"));
                return builder.ToString();
            }
        }
    }
}
