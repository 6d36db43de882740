/*
 * Round-trip tests for the encryption helpers. TextProtector is run once per protection algorithm,
 * each with its own key data. AESCryptoHelper is run on a string and on a file pair. Each test
 * checks that decryption gives back exactly the input and that the secret does not appear in the
 * encrypted form.
 */
using System.Collections.Generic;
using System.IO;
using Prinera.ClientServerShared.Utilities.Encryption;
using Xunit;

namespace Prinera.Tests.Shared
{
    public class EncryptionTests
    {
        [Theory]
        [InlineData(TextProtector.ProtectionAlgorithm.Default, null)]
        [InlineData(TextProtector.ProtectionAlgorithm.FixedKey, "pass phrase")]
        [InlineData(TextProtector.ProtectionAlgorithm.WCFService, "0123456789abc")]
        public void TextProtectorDecryptsWhatItGenerated(TextProtector.ProtectionAlgorithm algorithm, string data)
        {
            // The empty entry and the non-ASCII name check that both survive the round trip.
            // Assert.Equal compares the lists item by item and in order.
            var texts = new List<string> { "user=ann", "password=s3cret!", "", "name=Zoë" };

            var encrypted = TextProtector.GenerateEncryptedText(algorithm, texts, data);

            // The protected output must not show the password in readable form.
            Assert.DoesNotContain("s3cret", encrypted);
            Assert.Equal(texts, TextProtector.DecryptGeneratedText(algorithm, encrypted, data));
        }

        [Fact]
        public void AesRoundTripsTextAndFiles()
        {
            Assert.Equal("héllo wörld", AESCryptoHelper.Decrypt(AESCryptoHelper.Encrypt("héllo wörld", "pw"), "pw"));

            var plain = Path.GetTempFileName();
            File.WriteAllText(plain, "media bytes");
            AESCryptoHelper.Encrypt(plain, plain + ".enc", "pw");
            AESCryptoHelper.Decrypt(plain + ".enc", plain + ".dec", "pw");
            Assert.Equal("media bytes", File.ReadAllText(plain + ".dec"));
            // The .enc file must differ from the plain text, so the file overload really encrypts.
            Assert.NotEqual("media bytes", File.ReadAllText(plain + ".enc"));
        }
    }
}
