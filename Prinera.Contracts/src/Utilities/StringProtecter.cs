/*
 * Encrypts and decrypts strings with Windows DPAPI through ProtectedData, turning text into UTF-16
 * bytes and protected bytes into Base64. Decrypt succeeds only with the scope and entropy Encrypt
 * used, and with CurrentUser scope only for the same Windows user.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Prinera.Contracts.Utilities
{
    public class StringProtecter
    {
        // Additional entropy that can be part of the "keys" but adds a little complexity without changing functionality.
        static readonly byte[] AditionalEntropy = {0, 0, 0, 0, 0};

        public static string Encrypt(string plainText, DataProtectionScope scope)
        {
            // Empty input is rejected here just like null, with ArgumentNullException.
            if (string.IsNullOrEmpty(plainText))
                throw new ArgumentNullException(@"plainText");
            
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(plainText), AditionalEntropy, scope));
        }

        public static string Decrypt(string cipherText, DataProtectionScope scope)
        {
            if (string.IsNullOrEmpty(cipherText))
                throw new ArgumentNullException(@"cipherText");

            // Bad Base64 throws FormatException, and data that can't be unprotected throws
            // CryptographicException.
            var bytes = ProtectedData.Unprotect(Convert.FromBase64String(cipherText), AditionalEntropy, scope);

            return Encoding.Unicode.GetString(bytes);
        }
    }
}
