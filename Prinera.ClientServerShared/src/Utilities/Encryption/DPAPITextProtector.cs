using System;
using System.Text;
using System.Security.Cryptography;

namespace Prinera.ClientServerShared.Utilities.Encryption
{
    /// <summary>
    /// DPAPI Text Protector (based on DPAPI) is a light weight lock-box. Lock-box(such as resources, folder and files) can be
    /// accessed by any authenticated user who is logged on.
    /// 
    /// Pros: No Key management
    /// Cons: LockBox is decrypted by SYSTEM i.e. any authenticated user can decrypt: Provides some "proprietariness".
    /// </summary>
    public class DPAPITextProtector
    {
        /// <summary>
        /// Protect and Unprotect must receive the same entropy; changing these bytes makes
        /// previously protected strings unreadable.
        /// </summary>
        private static byte[] s_aditionalEntropy = { 0, 0, 0, 0, 0 };

        /// <summary>
        /// CurrentUser scope lets only the same Windows user decrypt; LocalMachine lets any process
        /// on that machine decrypt. The output is base64.
        /// </summary>
        public static string EncryptString(string plainText, DataProtectionScope scope)
        {
            ArgumentHelper.CheckNotNullOrEmpty("plainText", plainText);

            byte[] encryptedBytes = ProtectedData.Protect(Encoding.Unicode.GetBytes(plainText),
                s_aditionalEntropy, scope);

            return Convert.ToBase64String(encryptedBytes);
        }

        /// <summary>
        /// Expects the base64 output of EncryptString, decoded back as UTF-16 to match its
        /// encoding.
        /// </summary>
        public static string DecryptString(string cipherText, DataProtectionScope scope)
        {
            ArgumentHelper.CheckNotNull("cipherText", cipherText);

            byte[] encryptedBytes = Convert.FromBase64String(cipherText);
            byte[] decrptedBytes = ProtectedData.Unprotect(encryptedBytes,
                s_aditionalEntropy, scope);

            return Encoding.Unicode.GetString(decrptedBytes);
        }
    }
}
