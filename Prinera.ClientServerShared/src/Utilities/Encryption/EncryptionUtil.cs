using System;
using System.Security;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Text;

namespace Prinera.ClientServerShared.Utilities.Encryption
{
    /// <summary>
    /// All Encryption related utility methods are added here.
    /// Note: DateTime Encryption and Decryption methods are in DateTimeUtil.cs
    /// </summary>
    public class EncryptionUtil
    {
        public enum HashType
        {
            /// <summary>
            /// Cryptographically weaker but faster then others.
            /// </summary>
            MD5,
            /// <summary>
            /// Precomputed hash of something has been in news recently: Stop using it in favor of SHA256 or higher.
            /// </summary>
            SHA1,
            SHA256,
            SHA384,
            SHA512
        }

        public static void SetHashAlgorithm(AsymmetricSignatureFormatter formatter, HashType hashType)
        {
            switch (hashType)
            {
                case HashType.SHA1:
                    formatter.SetHashAlgorithm("SHA1");
                    break;
                case HashType.SHA256:
                    formatter.SetHashAlgorithm("SHA256");
                    break;
                case HashType.SHA384:
                    formatter.SetHashAlgorithm("SHA384");
                    break;
                case HashType.SHA512:
                    formatter.SetHashAlgorithm("SHA512");
                    break;
                default:
                    formatter.SetHashAlgorithm("MD5");
                    break;
            }
        }

        public static void SetHashAlgorithm(AsymmetricSignatureDeformatter formatter, HashType hashType)
        {
            switch (hashType)
            {
                case HashType.SHA1:
                    formatter.SetHashAlgorithm("SHA1");
                    break;
                case HashType.SHA256:
                    formatter.SetHashAlgorithm("SHA256");
                    break;
                case HashType.SHA384:
                    formatter.SetHashAlgorithm("SHA384");
                    break;
                case HashType.SHA512:
                    formatter.SetHashAlgorithm("SHA512");
                    break;
                default:
                    formatter.SetHashAlgorithm("MD5");
                    break;
            }
        }

        /// <summary>
        /// Computes the Hash of given input based on the hashType specified.
        /// </summary>
        /// <param name="fileBytes">bytes to be hashed.</param>
        /// <param name="hashType">Type of Hash to be used.</param>
        /// <returns>Computed Hash Bytes</returns>
        public static byte[] ComputeHash(byte[] fileBytes, HashType hashType)
        {
            HashAlgorithm cryptoServiceProvider;
            switch (hashType)
            {
                case HashType.SHA1:
                    cryptoServiceProvider = new SHA1Managed();
                    break;
                case HashType.SHA256:
                    cryptoServiceProvider = new SHA256Managed();
                    break;
                case HashType.SHA384:
                    cryptoServiceProvider = new SHA384Managed();
                    break;
                case HashType.SHA512:
                    cryptoServiceProvider = new SHA512Managed();
                    break;
                default:
                    cryptoServiceProvider = new MD5CryptoServiceProvider();
                    break;
            }

            var checksumBytes = cryptoServiceProvider.ComputeHash(fileBytes, 0, fileBytes.Length);
            return checksumBytes;
        }

        /// <summary>
        /// Computes the Hash of given input based on the type of Hash ising and Salt(optional) specified.
        /// </summary>
        /// <param name="sourceBytes">source content bytes</param>
        /// <param name="hashType">Type of Hash to be used.</param>
        /// <param name="saltBytes">non empty salt bytes</param>
        /// <returns>Computed Hash Bytes</returns>
        public static byte[] ComputeHash(byte[] sourceBytes, HashType hashType, byte[] saltBytes)
        {
            int saltLiength = 0;
            if (saltBytes != null)
                saltLiength = saltBytes.Length;

            // Append salt bytes at the end of source content.
            var saltedSourceBytes = new byte[sourceBytes.Length + saltLiength];
            for (var i = 0; i < sourceBytes.Length; i++)
                saltedSourceBytes[i] = sourceBytes[i];

            for (var i = 0; i < saltLiength; i++)
                saltedSourceBytes[sourceBytes.Length + i] = saltBytes[i];

            var checksumBytes = ComputeHash(saltedSourceBytes, hashType);
            // Safetly clear the salted bytes (Hold data in-memory only for very short period).
            System.Array.Clear(saltedSourceBytes, 0, saltedSourceBytes.Length);
            return checksumBytes;
        }

        /// <summary>
        /// Computes the Hash of given input based on the type of Hash ising and Salt(optional) specified.
        /// </summary>
        /// <param name="plainText">Input Text</param>
        /// <param name="hashType">Type of Hash to be used.</param>
        /// <param name="saltBytes">non empty salt bytes</param>
        /// <returns>Computed Hash Bytes</returns>
        public static byte[] ComputeHash(string plainText, HashType hashType, byte[] saltBytes)
        {
            int saltLiength = 0;
            if (saltBytes != null)
                saltLiength = saltBytes.Length;

            // Append salt bytes at the end of source content.
            var byteArray = Encoding.UTF8.GetBytes(plainText);
            var saltedSourceBytes = new byte[byteArray.Length + saltLiength];
            for (var i = 0; i < byteArray.Length; i++)
                saltedSourceBytes[i] = byteArray[i];

            for (var i = 0; i < saltLiength; i++)
                saltedSourceBytes[byteArray.Length + i] = saltBytes[i];

            var checksumBytes = ComputeHash(saltedSourceBytes, hashType);
            // Safetly clear the salted bytes (Hold data in-memory only for very short period).
            System.Array.Clear(byteArray, 0, byteArray.Length);
            System.Array.Clear(saltedSourceBytes, 0, saltedSourceBytes.Length);
            return checksumBytes;
        }

        /// <summary>
        /// Computes the Hash of given input based on the type of Hash ising and Salt(optional) specified.
        /// </summary>
        /// <param name="strToHash">input content secure string</param>
        /// <param name="hashType">Type of Hash to be used.</param>
        /// <param name="saltBytes">non empty salt bytes</param>
        /// <returns>Computed Hash Bytes</returns>
        public static byte[] ComputeHash(SecureString strToHash, HashType hashType, byte[] saltBytes)
        {
            IntPtr pTemp = Marshal.SecureStringToBSTR(strToHash);
            var checksumBytes = ComputeHash(Marshal.PtrToStringBSTR(pTemp), hashType, saltBytes);
            Marshal.ZeroFreeBSTR(pTemp); // Clear sourcBytes
            return checksumBytes;
        }

        /// <summary>
        /// Randomized Salt will reduce the chances of Pre-computed attack(DoS) success from Hacker's tools.
        /// And it also reduces the chances of Rainbow table attracks. Side effect of using Salt is that hashed
        /// password will not be same around the system (machines).
        /// So if two users have same password, then hashed versions will be completelty different.
        /// 
        /// !!Note: Salt must never be stored on client-side of transported as plain text or over insecure protocol.
        /// 
        /// There is no recommended length for salt so lets generate random salt bytes of random length. So 2 password
        /// should two different sizes of salts.
        /// 
        /// How ever no need to store Salt length as well. It can be generated by simple arithmetic at runtime.
        /// </summary>
        public static byte[] GenerateSalt()
        {
            const int minSaltBytes = 4;
            const int maxSaltBytes = 8;
            var cryptoServiceProvider = new RNGCryptoServiceProvider();
            var lengthBytes = new byte[1];
            cryptoServiceProvider.GetBytes(lengthBytes);
            int saltLength = minSaltBytes + lengthBytes[0] % (maxSaltBytes - minSaltBytes);

            var saltBytes = new byte[saltLength];

            cryptoServiceProvider.GetNonZeroBytes(saltBytes);
            return saltBytes;
        }
    }
}
