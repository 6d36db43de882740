/*
 * Encrypts and decrypts byte arrays, Base64 strings and whole files with Rijndael, using PKCS7
 * padding, a 32-byte key and a 16-byte IV. The password overloads replace a null password with the
 * class's built-in secret. They feed that password and a fixed 13-byte salt to Rfc2898DeriveBytes,
 * taking the key and then the IV from one generator, so a given password always yields the same
 * key and IV. The string and byte overloads hand off to the key-and-IV methods, while the file
 * overloads build the same cipher inline and stream through it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Prinera.ClientServerShared.Utilities.Encryption
{
    /// <summary>
    /// The Advanced Encryption Standard (AES) specifies a FIPS-approved cryptographic algorithm that can be used to protect electronic data.
    /// </summary>
    public class AESCryptoHelper
    {
        /// <summary>
        /// Padding denotes byte padding styles for block ciphers. PKCS#7 padding (as defined in RFC 5652) is the standard in most
        /// situations and is the most widely used.
        /// </summary>
        private const PaddingMode _padding = PaddingMode.PKCS7;

        /// <summary>
        /// The secret key used to encrypt and decrypt data
        /// </summary>
        private const string _s_e_c_K_e_y = @"<SECRET_KEY>";

        /// <summary>
        /// PKCS7 rounds the output up to the next multiple of 16 bytes, and adds a full extra block
        /// when the input already is one, so 16 bytes in gives 32 out.
        /// </summary>
        public static byte[] Encrypt(byte[] clearData, byte[] key, byte[] iv)
        {
            using (var ms = new MemoryStream())
            {
                var alg = Rijndael.Create();

                alg.Padding = _padding;
                // The IV must match Rijndael's default 16-byte block, or the setter throws.
                alg.Key = key;
                alg.IV = iv;

                using (var cs = new CryptoStream(ms, alg.CreateEncryptor(),
                                                 CryptoStreamMode.Write))
                {
                    cs.Write(clearData, 0, clearData.Length);

                    // Closing the CryptoStream writes the final padded block into ms, so reading
                    // ms before this would lose it; ToArray still works on a closed MemoryStream.
                    cs.Close();

                    return ms.ToArray();
                }
            }
        }

        public static string Encrypt(string clearText, string p_4_s_s_w_0_r_d = null)
        {
            if (p_4_s_s_w_0_r_d == null)
            {
                p_4_s_s_w_0_r_d = _s_e_c_K_e_y;
            }

            // This salt is the same in every overload, so a change in one place would stop it from
            // decrypting data made by another.
            byte[] pdb =
                            {
                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                0x00, 0x00, 0x00
                            }; // 13 bytes
            // Encoding.Unicode is UTF-16, so "ab" becomes 4 bytes, is padded to one 16-byte block,
            // and returns as 24 Base64 characters; Decrypt(string) must decode with the same
            // encoding.
            byte[] bytes = Encoding.Unicode.GetBytes(clearText);

            var generator = new Rfc2898DeriveBytes(p_4_s_s_w_0_r_d, pdb);
            // Arguments are evaluated left to right, so the 32 key bytes are drawn before the 16
            // IV bytes; every Decrypt overload repeats this order, and swapping it would derive a
            // different pair.
            var encryptedData = Encrypt(bytes, generator.GetBytes(32), generator.GetBytes(16));
            return Convert.ToBase64String(encryptedData);
        }

        public static byte[] Encrypt(byte[] clearData, string p_4_s_s_w_0_r_d = null)
        {
            if (p_4_s_s_w_0_r_d == null)
            {
                p_4_s_s_w_0_r_d = _s_e_c_K_e_y;
            }

            byte[] pdb =
                            {
                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                0x00, 0x00, 0x00
                            }; // 13 bytes
            var generator = new Rfc2898DeriveBytes(p_4_s_s_w_0_r_d, pdb);
            return Encrypt(clearData, generator.GetBytes(32), generator.GetBytes(16));
        }

        /// <summary>
        /// Streams the file through the cipher in 4096-byte chunks, so large files are never held
        /// whole in memory; fileOut is created or overwritten.
        /// </summary>
        public static void Encrypt(string fileIn, string fileOut, string p_4_s_s_w_0_r_d = null)
        {
            if (p_4_s_s_w_0_r_d == null)
            {
                p_4_s_s_w_0_r_d = _s_e_c_K_e_y;
            }

            using (var fin = new FileStream(fileIn, FileMode.Open, FileAccess.Read))
            using (var fout = new FileStream(fileOut, FileMode.Create, FileAccess.Write))
            {
                byte[] pdb =
                    {
                        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                        0x00, 0x00, 0x00
                    }; // 13 bytes

                var generator = new Rfc2898DeriveBytes(p_4_s_s_w_0_r_d, pdb);
                var alg = Rijndael.Create();
                alg.Padding = _padding;
                alg.Key = generator.GetBytes(32);
                alg.IV = generator.GetBytes(16);
                using (var cs = new CryptoStream(fout, alg.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    const int bufferLen = 4096;
                    var buffer = new byte[bufferLen];
                    int bytesRead;
                    do
                    {
                        // The last Read returns 0, writes an empty chunk and ends the loop;
                        // padding is only added when cs is closed.
                        bytesRead = fin.Read(buffer, 0, bufferLen);
                        cs.Write(buffer, 0, bytesRead);
                    } while (bytesRead != 0);

                    // cs is closed first so its final padded block reaches fout before fout is
                    // closed.
                    cs.Close();
                    fout.Close();
                    fin.Close();
                }
            }
        }

        /// <summary>
        /// With a wrong key or damaged data the padding check typically fails and throws a
        /// CryptographicException when cs is closed.
        /// </summary>
        public static byte[] Decrypt(byte[] cipherData, byte[] key, byte[] iv)
        {
            using (var ms = new MemoryStream())
            {
                var alg = Rijndael.Create();
                alg.Padding = _padding;
                alg.Key = key;
                alg.IV = iv;
                using (var cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(cipherData, 0, cipherData.Length);
                    cs.Close();
                }
                // Read after the using block has closed cs, so the padding is already stripped and
                // the plaintext is complete.
                return ms.ToArray();
            }
        }

        public static string Decrypt(string cipherText, string p_4_s_s_w_0_r_d = null)
        {
            if (p_4_s_s_w_0_r_d == null)
            {
                p_4_s_s_w_0_r_d = _s_e_c_K_e_y;
            }

            byte[] pdb =
                            {
                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                0x00, 0x00, 0x00
                            }; // 13 bytes

            // Text that is not valid Base64 throws a FormatException here, before any key is
            // derived.
            byte[] cipherData = Convert.FromBase64String(cipherText);
            var generator = new Rfc2898DeriveBytes(p_4_s_s_w_0_r_d, pdb);
            byte[] decryptedData = Decrypt(cipherData, generator.GetBytes(32), generator.GetBytes(16));
            // Decodes as UTF-16 to match Encrypt(string).
            return Encoding.Unicode.GetString(decryptedData);
        }

        public static byte[] Decrypt(byte[] cipherData, string p_4_s_s_w_0_r_d = null)
        {
            if (p_4_s_s_w_0_r_d == null)
            {
                p_4_s_s_w_0_r_d = _s_e_c_K_e_y;
            }

            byte[] pdb =
                            {
                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                0x00, 0x00, 0x00
                            }; // 13 bytes

            var generator = new Rfc2898DeriveBytes(p_4_s_s_w_0_r_d, pdb);
            byte[] decryptedData = Decrypt(cipherData, generator.GetBytes(32), generator.GetBytes(16));
            return decryptedData;
        }

        /// <summary>
        /// Uses the same derivation and chunked loop as the file Encrypt, but with a decryptor; if
        /// the padding check fails on close, fileOut can be left partly written.
        /// </summary>
        public static void Decrypt(string fileIn, string fileOut, string p_4_s_s_w_0_r_d = null)
        {
            if (p_4_s_s_w_0_r_d == null)
            {
                p_4_s_s_w_0_r_d = _s_e_c_K_e_y;
            }

            using (var fin = new FileStream(fileIn, FileMode.Open, FileAccess.Read))
            using (var fout = new FileStream(fileOut, FileMode.Create, FileAccess.Write))
            {
                byte[] pdb =
                    {
                        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                        0x00, 0x00, 0x00
                    }; // 13 bytes

                var generator = new Rfc2898DeriveBytes(p_4_s_s_w_0_r_d, pdb);
                var alg = Rijndael.Create();
                alg.Padding = _padding;
                alg.Key = generator.GetBytes(32);
                alg.IV = generator.GetBytes(16);

                using (var cs = new CryptoStream(fout, alg.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    const int bufferLen = 4096;
                    var buffer = new byte[bufferLen];

                    int bytesRead;
                    do
                    {
                        bytesRead = fin.Read(buffer, 0, bufferLen);
                        cs.Write(buffer, 0, bytesRead);
                    } while (bytesRead != 0);

                    cs.Close();
                    fout.Close();
                    fin.Close();
                }
            }
        }
    }
}
