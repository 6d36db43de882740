/*
 * Tests how ConnectionUriDirector builds addresses for a custom server.
 */
using System.Collections.Generic;
using Prinera.ClientServerShared.ClientServiceConnectionManager;
using Xunit;

namespace Prinera.Tests.Shared
{
    public class ConnectionUriDirectorTests
    {
        [Fact]
        public void CustomHttpsServerKeepsItsSchemeAndGetsWsUnderTheBase()
        {
            var director = new ConnectionUriDirector();
            // Given with a trailing slash, the base is returned unchanged, and service paths go
            // under WS/.
            director.Initialize(ServerEnvironmentType.Custom, "https://127.0.0.1:8443/");

            Assert.Equal("https://127.0.0.1:8443/", director.GetWebsiteBaseUri());
            Assert.Equal("https://127.0.0.1:8443/WS/PrineraMediaTransferServiceREST/Service.svc",
                director.GetWebServiceUri(WebServiceType.MediaTransfer, WebServiceProtocol.REST));
        }

        [Fact]
        public void ServiceWithNoAddressSettingIsNotFound()
        {
            var director = new ConnectionUriDirector();
            // Given without a trailing slash; ClientUpdates over SOAP has no address entry, so the
            // lookup throws KeyNotFoundException.
            director.Initialize(ServerEnvironmentType.Custom, "http://127.0.0.1:8080");

            Assert.Throws<KeyNotFoundException>(() => director.GetWebServiceUri(WebServiceType.ClientUpdates, WebServiceProtocol.SOAP));
        }
    }
}
