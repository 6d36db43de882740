/*
 * Tests the shared AppSettings against the profile file in the test folder. A signed-in profile's
 * values come back from the file through Save and LoadProfileData, the stored file does not show
 * the e-mail, and Logout clears the active profile but keeps its record. Deployment values refuse
 * writes, and unreadable, undecryptable and incomplete profile files are each handled in their own
 * way.
 */
using System;
using System.IO;
using Prinera.Contracts;
using Xunit;

namespace Prinera.Tests.Contracts
{
    [Collection("App")]
    public class AppSettingsTests
    {
        [Fact]
        public void SignedInProfileIsSavedEncryptedReloadedAndSignedOut()
        {
            var settings = AppHost.WithNoProfiles();
            settings.CreateProfile("ann@example.test");
            settings.SetActiveProfile("ann@example.test");
            Assert.True(settings.LoadProfileData());

            settings[AppKeys.MixAudio] = true;
            settings["IXNELIX_SVC_URL"] = "http://127.0.0.1:9/api";
            // Changing the values after Save means the reload must restore them from the file, not
            // from memory.
            settings.Save();
            settings[AppKeys.MixAudio] = false;
            settings["IXNELIX_SVC_URL"] = null;

            Assert.True(settings.LoadProfileData("ann@example.test"));
            Assert.Equal(true, settings[AppKeys.MixAudio]);
            Assert.Equal("http://127.0.0.1:9/api", settings["IXNELIX_SVC_URL"]);
            // The e-mail is absent from the raw file, so the profile block is stored encrypted.
            Assert.DoesNotContain("ann@example.test", File.ReadAllText(AppHost.ProfileFile));

            settings.Logout();
            Assert.False(settings.HasActiveProfile());
            Assert.Equal(string.Empty, settings[AppKeys.UserEmail]);
            Assert.Equal(true, settings[AppKeys.MultiVideo_RecordScreen]);
            Assert.True(settings.UserProfileExists("ann@example.test"));
        }

        [Fact]
        public void DeploymentValuesAreReadOnly()
        {
            Assert.Equal("PartnerExtensions.Ixnelix.dll", AppHost.Settings[AppKeys.PartnerExtension]);
            Assert.Throws<InvalidOperationException>(() => AppHost.Settings[AppKeys.PartnerExtension] = "Other.dll");
        }

        [Fact]
        public void UnreadableProfileFileIsReplacedWithAnEmptyOne()
        {
            AppHost.WithNoProfiles();
            // An unclosed root element cannot be parsed, and CheckProfileSettings overwrites the
            // file with an empty Settings element.
            File.WriteAllText(AppHost.ProfileFile, "<Settings>");

            AppHost.Settings.CheckProfileSettings();

            Assert.Equal("<Settings></Settings>", File.ReadAllText(AppHost.ProfileFile));
        }

        [Fact]
        public void ProfilesThatCannotBeDecryptedReadAsNone()
        {
            var settings = AppHost.WithNoProfiles();
            // Well-formed XML whose content does not decrypt: both calls report no profile rather
            // than throwing.
            File.WriteAllText(AppHost.ProfileFile, "<Settings>bm90IGVuY3J5cHRlZA==</Settings>");

            Assert.False(settings.HasActiveProfile());
            Assert.False(settings.LoadProfileData());
        }

        [Fact]
        public void ActiveProfileWithoutAppDataIsCorrupt()
        {
            var settings = AppHost.WithNoProfiles();
            // Encrypting with the settings' own Encrypt gets past decryption, so the failure comes
            // from the active profile lacking app data.
            File.WriteAllText(AppHost.ProfileFile, "<Settings>" + settings.Encrypt("<Profiles><Profile Active=\"true\" /></Profiles>") + "</Settings>");

            Assert.Throws<InvalidDataException>(() => settings.LoadProfileData());
        }
    }
}
