/*
 * Builds a legacy settings file and a flat media folder in the test host's directory, runs
 * DataMigration once, and checks the result. The old values must load as the profile of the legacy
 * e-mail, and the old file must remain with a _b suffix. Each session's video must move into a
 * folder named after that session, while its metadata file stays at the top of the media location.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Prinera.Client.Utilities;
using Prinera.Tests.Contracts;
using Xunit;

namespace Prinera.Tests.Client
{
    [Collection("App")]
    public class DataMigrationTests
    {
        [Fact]
        public void LegacySettingsBecomeTheUsersProfileAndFlatMediaMovesIntoSessionFolders()
        {
            ClientHost.Start();
            var settings = AppHost.WithNoProfiles();
            var legacyMedia = Directory.CreateDirectory(Path.Combine(AppHost.Dir, "Media")).FullName;
            var session = Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(legacyMedia, session + ".xml"), "<RecordingSessionMetadata />");
            File.WriteAllText(Path.Combine(legacyMedia, session + ".mp4"), "video");
            // sessions whose names start with another one's
            var longer = new[] { session + "2", session + "22" };
            foreach (var key in longer)
            {
                File.WriteAllText(Path.Combine(legacyMedia, key + ".xml"), "<RecordingSessionMetadata />");
                File.WriteAllText(Path.Combine(legacyMedia, key + ".mp4"), "video");
            }
            var legacyFile = Path.Combine(AppHost.Dir, "PrineraSettings.xml");
            new XElement("Settings", new XElement("UserEmail", "old@example.test"), new XElement("Force720PResolution", "True"),
                new XElement("CameraOutputResolution", "2"), new XElement("MediaStorageLocation", legacyMedia),
                new XElement("DeleteMediaAfterUpload", "False"), new XElement("UseBaselineCapture", "False"),
                new XElement("SuppressEditMediaIntroduction", "True"), new XElement("ProductDefinitionEncryptedBlob", ""),
                new XElement("UserRegistrationBlob", "")).Save(legacyFile);

            DataMigration.PerformDataMigration();

            // These two values are set apart from what the legacy file implies, so the asserts can
            // pass only if LoadProfileData brings in the migrated values: CameraOutputResolution 2
            // must come back as 2, and SuppressEditMediaIntroduction True as a SHOW_EDIT_INTRO of
            // false.
            settings["CAMERA_RESOLUTION"] = 0;
            settings["SHOW_EDIT_INTRO"] = true;
            Assert.True(settings.LoadProfileData("old@example.test"));
            Assert.Equal(2, settings["CAMERA_RESOLUTION"]);
            Assert.Equal(-1, settings["MV_CAM_1_RES"]);
            Assert.Equal(false, settings["SHOW_EDIT_INTRO"]);
            Assert.True(File.Exists(legacyFile + "_b"));
            // The media location is read from the loaded profile, not taken from the legacy path,
            // so the file checks follow wherever the migration placed the media.
            var media = settings.GetValue<string>("MEDIA_STORAGE_LOCATION");
            Assert.True(File.Exists(Path.Combine(media, session + ".xml")));
            Assert.True(File.Exists(Path.Combine(media, session, session + ".mp4")));
            // Each longer name starts with the first session's name, and each must still get its
            // own folder holding its own video, so files are grouped by whole session name rather
            // than by prefix.
            Assert.All(longer, key => Assert.True(File.Exists(Path.Combine(media, key, key + ".mp4"))));
        }
    }
}
