#region Usings

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

#endregion

namespace Prinera.ClientServerShared.Utilities.Encryption
{
    /// <summary>
    /// This class uses multiple encryption and ciphering strategies to encrypt text. 
    /// </summary>
    /// <remarks>
    /// Uses
    /// a) Symmetric Cipher Algorithm (Rijndael) with a key derived from a password and a salt.
    /// </remarks>
    public class TextProtector
    {
        #region Private Members

        private const int DEFAULT_ALGORITHM_PASSWORD_LENGTH = 6;
        private const int WCFSERVICE_ALGORITHM_PASSWORD_LENGTH = 6;

        /// <summary>
        /// Value for the salt length that gets passed to the service 
        /// </summary>
        private const int WCFSERVICE_ALGORITHM_SALT_LENGTH = 6;

        /// <summary>
        /// Offset to be skipped while generating password and salt for wcfservice
        /// algorithm
        /// </summary>
        private const int WCFSERVICE_ALGORITHM_SALT_OFFSET = 4;

        #endregion

        #region Encryption Algorithm Enumeration

        /// <summary>
        /// Strategies used for generating encrypted text
        /// </summary>        
        public enum ProtectionAlgorithm
        {
            /// <summary>
            /// Generates random password and salt each time
            /// </summary>
            Default,
            /// <summary>
            /// Generates password and salt based on data passed by caller
            /// </summary>
            WCFService,
            /// <summary>
            /// Uses the passphrase passed by the caller to protect the generated password and salt
            /// </summary>
            FixedKey
        }

        #endregion

        #region Encryption Algorithm Data

        private readonly ProtectionAlgorithm algorithm;
        private readonly string password;
        private readonly byte[] salt;

        #endregion

        #region Crypto Service

        /// <summary>
        /// Cryptography Service Provider Algorithm. In this case AES (RiJnDael) 256 bit.
        /// </summary>
        private SymmetricAlgorithm cryptoService;

        #endregion

        #region Constructors

        /// <summary>
        /// Initiates a <see cref="TextProtector"/> instance with the specified algorithm type
        /// </summary>
        /// <param name="algorithm">Algorithm type used for encrypting text</param>
        protected TextProtector(ProtectionAlgorithm algorithm)
        {
            this.algorithm = algorithm;

            salt = EncryptionUtil.GenerateSalt();

            if (algorithm == ProtectionAlgorithm.Default ||
                algorithm == ProtectionAlgorithm.FixedKey)
            {
                password = RandomPassword.Generate(DEFAULT_ALGORITHM_PASSWORD_LENGTH);
            }

            SetupCryptoService();
        }

        /// <summary>
        /// Initiates a <see cref="TextProtector"/> instance with the specified algorithm type,
        /// password and salt
        /// </summary>
        /// <param name="algorithm">Algorithm type used for encrypting text</param>
        /// <param name="pw">Password to be used for encrypting text</param>
        /// <param name="saltBytes">Salt to be used for encrypting text</param>
        protected TextProtector(ProtectionAlgorithm algorithm, string pw, byte[] saltBytes)
        {
            this.algorithm = algorithm;
            password = pw;
            if (saltBytes != null)
            {
                salt = new byte[saltBytes.Length];
                Array.Copy(saltBytes, salt, saltBytes.Length);
            }
            else
            {
                salt = null;
            }

            SetupCryptoService();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Generates Encrypted Text which needs to be saved in the server app.config. Before
        /// passing this information to the server for saving, verify that all its valid xml 
        /// content OR you can Base64 encode it. If you use different settings on the 
        /// client/server, then they will not be able to encrypt/decrypt.
        /// </summary>
        /// <param name="algorithm">Algorithm type used for encrypting text</param>
        /// <param name="stringsToEncrypt">list of text to be encrypted</param>
        /// <param name="algorithmData">
        /// Data used for initializing the encryptor (the passphrase for FixedKey, the seed
        /// for WCFService). This value should be the same as needs to be specified to server.
        /// </param>
        /// <returns>The encrypted text that will be passed to the server.</returns>
        public static string GenerateEncryptedText(ProtectionAlgorithm algorithm, List<string> stringsToEncrypt, object algorithmData)
        {
            TextProtector protector = null;
            switch (algorithm)
            {
                case ProtectionAlgorithm.WCFService:
                    string lPasswdWCFAlgo = GetPasswordForAlgorithm(algorithm, algorithmData);
                    byte[] lSaltBytesWCFAlgo = GetSaltForAlgorithm(algorithm, algorithmData);
                    protector = new TextProtector(algorithm, lPasswdWCFAlgo, lSaltBytesWCFAlgo);
                    break;
                case ProtectionAlgorithm.Default:
                case ProtectionAlgorithm.FixedKey:
                    protector = new TextProtector(algorithm);
                    break;
            }
            try
            {
                using (StreamWriter writer = new StreamWriter(new MemoryStream(), Encoding.ASCII))
                {
                    switch (algorithm)
                    {
                        case ProtectionAlgorithm.Default:
                            {
                                //Add password (encrypted with the version) as the first line and salt (encrypted with the version) as the second line
                                string lVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                                TextProtector lFixedKeyTextProtector = new TextProtector(algorithm, lVersion, null);
                                writer.WriteLine(lFixedKeyTextProtector.Encrypt(protector.Password));
                                writer.WriteLine(lFixedKeyTextProtector.Encrypt(Convert.ToBase64String(protector.Salt)));
                            }
                            break;
                        case ProtectionAlgorithm.FixedKey:
                            {
                                //Add password (encrypted with the passphrase) as the first line and salt (encrypted with the passphrase) as the second line
                                string lPassphrase = algorithmData.ToString();
                                TextProtector lFixedKeyTextProtector = new TextProtector(algorithm, lPassphrase, null);
                                writer.WriteLine(lFixedKeyTextProtector.Encrypt(protector.Password));
                                writer.WriteLine(lFixedKeyTextProtector.Encrypt(Convert.ToBase64String(protector.Salt)));                                
                            }
                            break;
                    }

                    foreach (string data in stringsToEncrypt)
                    {
                        writer.WriteLine(protector.Encrypt(data));
                    }                    
                    writer.Flush();
                    using (MemoryStream lContent = (MemoryStream)writer.BaseStream)
                    {                 
                        lContent.Position = 0;
                        byte[] bytes = new byte[lContent.Length];
                        lContent.Read(bytes, 0, (int)lContent.Length);

                        return Convert.ToBase64String(bytes);
                    }
                }                    
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// This API is exposed so as to aid in testing of TextProtection.GenerateEncryptedText() API. Usage of this API
        ///  requires knowing a key of valid length. This API is NOT expected to be used in QA/production environments
        ///  for the Default TextProtection Algorithm.
        /// </summary>
        /// <param name="algorithm">TextProtection.ProtectionAlgorithm</param>
        /// <param name="encryptedText">Obfuscated content that was returned from caling GenerateEncryptedText()</param>
        /// <param name="algorithmData">Seed that was used for calling GenerateEncryptedText()</param>
        /// <returns>List of strings that were passed to GenerateEncryptedText()</returns>
        public static List<string> DecryptGeneratedText(ProtectionAlgorithm algorithm, string encryptedText, object algorithmData)
        {
            List<string> retValue = null;

            byte[] encryptedBuffer = Convert.FromBase64String(encryptedText);
            string encryptedValue = Encoding.ASCII.GetString(encryptedBuffer);
            using (TextReader reader = new StringReader(encryptedValue))
            {
                try
                {
                    string line;
                    string lPassword = String.Empty;
                    byte[] lSalt = null;
                    switch (algorithm)
                    {
                        case ProtectionAlgorithm.Default:
                            {
                                //Read password (encrypted with the version) as the first line and salt (encrypted with the version) as the second line
                                string lVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                                TextProtector lDefaultAlgoDecrytorProtector = new TextProtector(algorithm, lVersion, null);
                                //Fetch the password line (1st line)
                                string lPasswdLine = reader.ReadLine();
                                lPassword = lDefaultAlgoDecrytorProtector.Decrypt(lPasswdLine);
                                //Fetch the salt line (2nd line)
                                string lSaltLine = reader.ReadLine();
                                lSalt = Convert.FromBase64String(lDefaultAlgoDecrytorProtector.Decrypt(lSaltLine));
                            }
                            break;
                        case ProtectionAlgorithm.FixedKey:
                            {
                                //Read password (encrypted with the passphrase) as the first line and salt (encrypted with the passphrase) as the second line
                                string lPassphrase = algorithmData.ToString();

                                TextProtector lFixedKeyDecryptorProtector = new TextProtector(algorithm, lPassphrase, null);
                                //Fetch the password line (1st line)
                                string lPasswdLine = reader.ReadLine();
                                lPassword = lFixedKeyDecryptorProtector.Decrypt(lPasswdLine);
                                //Fetch the salt line (2nd line)
                                string lSaltLine = reader.ReadLine();
                                lSalt = Convert.FromBase64String(lFixedKeyDecryptorProtector.Decrypt(lSaltLine));
                            }
                            break;
                        case ProtectionAlgorithm.WCFService:
                            {
                                lPassword = GetPasswordForAlgorithm(algorithm, algorithmData);
                                lSalt = GetSaltForAlgorithm(algorithm, algorithmData);
                            }
                            break;

                    }

                    TextProtector lDecryptorProtector = new TextProtector(algorithm, lPassword, lSalt);
                    retValue = new List<string>();
                    while ((line = reader.ReadLine()) != null)
                    {
                        retValue.Add(lDecryptorProtector.Decrypt(line));
                    }
                }
                catch (Exception)
                {
                    retValue = null;
                }
            }
            return retValue;
        }

        #endregion

        #region Protected Members

        /// <summary>
        /// Gets the password used for encrypting text.
        /// </summary>
        /// <value>Random password in ASCII type of length 6</value>
        protected string Password
        {
            get { return password; }
        }

        /// <summary>
        /// Gets the salt used for encrypting text.
        /// </summary>
        protected byte[] Salt
        {
            get { return salt; }
        }

        /// <summary>
        /// Returns Password for passed algorithm.
        /// </summary>
        /// <param name="algorithm">
        /// Algorithm type for which Password has to be generated.
        /// </param>        
        /// <param name="algorithmData">
        /// Data needed for generating Password is passed using this object for WCFService
        /// Algorithm.
        /// </param>
        /// <remarks>
        /// For WCFService Algorithm Password is the first 6 characters of algorithmData.
        /// </remarks>
        protected static string GetPasswordForAlgorithm(ProtectionAlgorithm algorithm, object algorithmData)
        {
            string lAlgoPassword = string.Empty;

            if (algorithm == ProtectionAlgorithm.WCFService)
            {
                string lDataToGeneratePasswd = algorithmData.ToString();
                if (lDataToGeneratePasswd.Length < WCFSERVICE_ALGORITHM_PASSWORD_LENGTH)
                {
                    lDataToGeneratePasswd = lDataToGeneratePasswd.PadRight(WCFSERVICE_ALGORITHM_PASSWORD_LENGTH);
                }
                lAlgoPassword = lDataToGeneratePasswd.Substring(0, WCFSERVICE_ALGORITHM_PASSWORD_LENGTH);
            }

            return lAlgoPassword;
        }

        /// <summary>
        /// Returns salt for passed algorithm.
        /// </summary>
        /// <param name="algorithm">
        /// Algorithm type for which salt has to be generated.
        /// </param>
        /// <param name="algorithmData">
        /// Data needed for generating Salt is passed using this 
        /// object for WCFService Algorithm.
        /// </param>
        /// <remarks>
        /// For WCFService Algorithm first three characters are skipped
        /// and then 6 characters are taken for salt generation.
        /// </remarks>
        protected static byte[] GetSaltForAlgorithm(ProtectionAlgorithm algorithm, object algorithmData)
        {
            byte[] lAlgoSalt = null;

            if (algorithm == ProtectionAlgorithm.WCFService)
            {
                //Skip first three characters and get 6 characters.
                string lDataToGenerateSalt = algorithmData.ToString();
                if (lDataToGenerateSalt.Length < 10)
                {
                    lDataToGenerateSalt = lDataToGenerateSalt.PadRight(10);
                }
                string lSalt = lDataToGenerateSalt.Substring(
                    3, WCFSERVICE_ALGORITHM_SALT_LENGTH);

                lAlgoSalt = Encoding.ASCII.GetBytes(lSalt);
            }

            return lAlgoSalt;
        }

        /// <summary>
        /// This will adjust the text for encryption according to the algorithm
        /// Algorithm encryption.
        /// </summary>
        /// <param name="text">
        /// Text needs to be adjusted for encryption.
        /// </param>
        /// <returns>Adjusted text</returns>
        /// <remarks>
        /// In case of the Default and FixedKey algorithms we need to add a extra
        /// random character at the beginning so that it doesn't leak the 
        /// aphabet information of the text.
        /// </remarks>        
        protected string AdjustText(string text)
        {
            string lAdjutedText = string.Empty;
            switch (algorithm)
            {
                case ProtectionAlgorithm.Default:
                case ProtectionAlgorithm.FixedKey:
                    lAdjutedText =
                        RandomPassword.Generate(1) + text;
                    break;
            }
            return lAdjutedText;
        }

        /// <summary>
        /// This will encrypt the given <paramref name="clearText"/> with the password 
        /// specified and returns the encrypted string.
        /// </summary>
        /// <param name="clearText">
        /// String to be encrypted.
        /// </param>
        /// <returns>
        /// Encrypted string of <paramref name="clearText"/>
        /// </returns>        
        protected string Encrypt(string clearText)
        {
            string lEncryptedText = null;
            MemoryStream memStrm = null;
            CryptoStream crptStrm = null;
            try
            {
                string lText = clearText;
                switch (algorithm)
                {
                    case ProtectionAlgorithm.Default:
                    case ProtectionAlgorithm.FixedKey:
                        {
                            //Adjust the text to be compatible with the
                            //algorithm encryptions.
                            lText = AdjustText(clearText);
                        }
                        break;
                }

                byte[] clearTextByte = Encoding.UTF8.GetBytes(lText);

                ICryptoTransform cryptoEncryptor = cryptoService.CreateEncryptor();

                using (memStrm = new MemoryStream())
                {
                    using (crptStrm = new CryptoStream(memStrm, cryptoEncryptor, CryptoStreamMode.Write))
                    {
                        crptStrm.Write(clearTextByte, 0, clearTextByte.Length);
                        crptStrm.FlushFinalBlock();
                    }
                }
                lEncryptedText = Convert.ToBase64String(memStrm.ToArray());
            }
            catch (Exception)
            {
                lEncryptedText = null;
            }

            return lEncryptedText;
        }

        /// <summary>
        /// Reverts the adjusted text to the original.
        /// </summary>
        /// <param name="adjustedText">Adjusted Text</param>
        /// <returns>Original text</returns>
        protected string RevertText(string adjustedText)
        {
            string lActualText = adjustedText;
            switch (algorithm)
            {
                case ProtectionAlgorithm.Default:
                case ProtectionAlgorithm.FixedKey:
                    {
                        if (adjustedText.Length > 0)
                        {
                            lActualText = adjustedText.Substring(1);
                        }
                    }
                    break;
            }
            return lActualText;
        }

        /// <summary>
        /// This will decrypt the passed <paramref name="encryptedText"/> with the password
        /// and salt returning the original clear text.
        /// </summary>
        /// <param name="encryptedText">Base64 encoded encrypted text</param>
        /// <returns>
        /// Decrypted string of the <paramref name="encryptedText"/>
        /// </returns>        
        protected string Decrypt(string encryptedText)
        {
            string lDecryptedText = null;

            byte[] bytesEncrypted = Convert.FromBase64String(encryptedText);

            ICryptoTransform deCryptoTransform = cryptoService.CreateDecryptor();

            try
            {
                using (MemoryStream lMstrmEncryptedText = new MemoryStream(
                    bytesEncrypted, 0, bytesEncrypted.Length))
                {
                    using (CryptoStream lCrptStrmDecryptedText = new CryptoStream(
                        lMstrmEncryptedText, deCryptoTransform, CryptoStreamMode.Read))
                    {
                        using (StreamReader lStrmrEncryptedText = new StreamReader(lCrptStrmDecryptedText))
                        {
                            string lTextEnceryptedAndAdjusted = lStrmrEncryptedText.ReadToEnd();

                            //Revert back the adjusted text.
                            lDecryptedText = RevertText(lTextEnceryptedAndAdjusted);
                                
                        }
                    }
                }
            }
            catch (Exception)
            {
                lDecryptedText = null;
            }

            return lDecryptedText;
        }

        /// <summary>
        /// Sets up the crypto service which is used as the Algorithm for encryption.
        /// </summary>
        protected void SetupCryptoService()
        {
            PasswordDeriveBytes derivedBytes =
                new PasswordDeriveBytes(password, salt);
            switch (algorithm)
            {
                case ProtectionAlgorithm.Default:
                case ProtectionAlgorithm.WCFService:
                case ProtectionAlgorithm.FixedKey:
                    cryptoService = new RijndaelManaged();
                    cryptoService.Key = derivedBytes.GetBytes(32);
                    cryptoService.IV = derivedBytes.GetBytes(16);
                    break;
            }
        }
        #endregion
    }
}
