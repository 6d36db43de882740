using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Prinera.ClientServerShared.Utilities.Encryption
{
    /// <summary>
    /// The two helpers differ in case: file hashes are lower-case and string hashes upper-case, so
    /// compare results case-insensitively.
    /// </summary>
    public class MD5HashHelper
    {
        /// <summary>
        /// Gets the file hash.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The lower-case hexadecimal MD5 hash of the file.</returns>
        public static string GetFileHash(string filePath)
        {
            byte[] hashBytes;
            MD5 md5 = new MD5CryptoServiceProvider();
            using(Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                hashBytes = md5.ComputeHash(stream);
            }

            // BitConverter gives "AB-CD-..."; removing the dashes leaves 32 hex characters for the
            // 16-byte hash.
            return BitConverter.ToString(hashBytes).Replace("-", String.Empty).ToLower();
        }

        /// <summary>
        /// Gets the string hash.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>The upper-case hexadecimal MD5 hash of the input.</returns>
        public static string GetStringHash(string input)
        {
            // Create a new instance of the MD5 object.
            MD5 md5Hasher = MD5.Create();

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hasher.ComputeHash(Encoding.ASCII.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // "X2" gives two upper-case hex digits per byte. Input is ASCII-encoded, so every
                // non-ASCII character becomes '?' and different strings can hash alike.
                sBuilder.Append(data[i].ToString("X2"));
            }
            return sBuilder.ToString();
        }
    }
}
