/*
 * Checks that enum descriptions, client strings and embedded binary resources are all read from
 * the resource assemblies.
 */
using System.Reflection;
using System.Resources;
using Ixnelix.Resources;
using Prinera.ClientServerShared.ProductService;
using Prinera.ClientServerShared.Utilities;
using Xunit;

namespace Prinera.Tests.Resources
{
    public class ResourceTests
    {
        [Fact]
        public void EnumTextsAndClientStringsComeFromTheirResources()
        {
            // GetDescription is expected to return the resource text for each enum value.
            Assert.Equal("Subscription", PrineraLicense.Subscription.GetDescription());
            Assert.Equal("Anyone on the Internet", MediaPrivacyType.Public.GetDescription());

            // Read as LocalizationManager does: "<RESOURCE_ASSEMBLY>.Resource" from the assembly loaded by name.
            var strings = new ResourceManager("Ixnelix.Resources.Resource", Assembly.Load("Ixnelix.Resources"));
            Assert.Equal("clientMediaMetadata", strings.GetString("S_LibraryTabViewModelClientMediaMetadataText"));
            // The Arrow resource must load with at least one byte.
            Assert.NotEmpty(Resource.Arrow);
        }
    }
}
