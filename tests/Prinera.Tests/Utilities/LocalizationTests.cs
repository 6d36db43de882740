/*
 * Checks that localized texts come from the resource assembly named by the RESOURCE_ASSEMBLY
 * setting, through both LocalizationManager.GetValue and the string extension. An unknown key
 * throws MissingManifestResourceException, and a client exception key without text yields the
 * ExceptionNotFound message.
 */
using System.Resources;
using Prinera.Tests.Contracts;
using Prinera.Utilities.General;
using Prinera.Utilities.Localization;
using Xunit;

namespace Prinera.Tests.Utilities
{
    [Collection("App")]
    public class LocalizationTests
    {
        [Fact]
        public void TextsComeFromTheResourceAssemblyTheSettingNames()
        {
            Assert.Equal("Ixnelix.Resources", AppHost.Settings.GetValue<string>("RESOURCE_ASSEMBLY"));
            Assert.Equal("Upload Options", LocalizationManager.GetValue("S_UploadOptions"));
            Assert.Equal("GET", "S_GetText".GetValue());
        }

        [Fact]
        public void AMissingKeyThrowsAndAnErrorWithoutTextFallsBack()
        {
            // Read only so the settings are loaded before any lookup.
            _ = AppHost.Settings;
            Assert.Throws<MissingManifestResourceException>(() => LocalizationManager.GetValue("NoSuchKey"));
            Assert.Equal(LocalizationManager.GetValue("ExceptionNotFound"), ClientException.GetExceptionMessage(ClientExceptionMessageKey.WebCamera_Busy));
        }
    }
}
