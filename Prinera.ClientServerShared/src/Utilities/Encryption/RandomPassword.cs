/*
 * Builds a password of the requested length from cryptographically random bytes, each mapped to
 * one printable ASCII character.
 */
using System.Security.Cryptography;
using System.Text;

namespace Prinera.ClientServerShared.Utilities.Encryption
{
    /// <summary>
    /// Generates passwords of random printable characters.
    /// </summary>
    public class RandomPassword
    {
        public static string Generate(int length)
        {
            var bytes = new byte[length];
            using (var random = new RNGCryptoServiceProvider())
            {
                random.GetBytes(bytes);
            }
            var password = new StringBuilder(length);
            // Each byte (0 to 255) taken mod 94 picks one of the 94 characters from '!' to '~'.
            // For example, byte 200 gives 200 % 94 = 12, and '!' + 12 = '-'. A length of 0 gives
            // an empty string.
            foreach (var b in bytes)
            {
                // printable ASCII runs from '!' (33) to '~' (126)
                password.Append((char)('!' + b % 94));
            }
            return password.ToString();
        }
    }
}
