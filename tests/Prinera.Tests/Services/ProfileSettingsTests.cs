/*
 * Checks a new profile's recording limit and that a saved setting survives a reload.
 */
using Prinera.Contracts;
using Prinera.Tests.Contracts;
using Xunit;

namespace Prinera.Tests.Services
{
    [Collection("App")]
    public class ProfileSettingsTests
    {
        [Fact]
        public void NewProfileRecordsUpToTwoHoursAndTheUpdateNoticeSurvivesARestart()
        {
            var settings = AppHost.WithNoProfiles();
            settings.CreateProfile("cy@example.test");
            settings.SetActiveProfile("cy@example.test");
            Assert.True(settings.LoadProfileData());
            // 7200 seconds is two hours.
            Assert.Equal(7200, settings[AppKeys.RecordingTimeLimit]);

            settings[AppKeys.ShowAppUpdateNotice] = true;
            settings.Save();
            // Changed only in memory after saving, so the reload below must bring back the saved
            // true.
            settings[AppKeys.ShowAppUpdateNotice] = false;

            Assert.True(settings.LoadProfileData());
            Assert.Equal(true, settings[AppKeys.ShowAppUpdateNotice]);
        }
    }
}
