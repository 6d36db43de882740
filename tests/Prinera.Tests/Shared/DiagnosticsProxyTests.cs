/*
 * Tests the REST diagnostics proxy against a LocalServer. It checks request paths, request bodies
 * and the issue ID header, and what happens when nothing is listening.
 */
using System;
using System.Linq;
using System.Net;
using Prinera.ClientServerShared.ClientDiagnosticService;
using Prinera.ClientServerShared.ClientDiagnosticService.MessageContract;
using Prinera.ClientServerShared.ClientServiceConnectionManager;
using Prinera.ClientServerShared.ServiceClient.Proxy;
using Prinera.ClientServerShared.ServiceResponse;
using Prinera.ClientServerShared.Utilities;
using Xunit;

namespace Prinera.Tests.Shared
{
    public class DiagnosticsProxyTests
    {
        /// <summary>
        /// The endpoint comes from ConnectionUriDirector for a custom server, and each proxy gets a
        /// new issue ID.
        /// </summary>
        static ClientDiagnosticServiceProxyREST ProxyFor(string server)
        {
            var director = new ConnectionUriDirector();
            director.Initialize(ServerEnvironmentType.Custom, server);
            return new ClientDiagnosticServiceProxyREST
            {
                ServiceEndpountUri = director.GetWebServiceUri(WebServiceType.ClientDiagnostics, WebServiceProtocol.REST),
                IssueId = Guid.NewGuid()
            };
        }

        [Fact]
        public void CrashReportAndProductLogArePostedUnderOneIssue()
        {
            string _;
            // A serialized empty SimpleServiceResponse, returned for every path; its error code is
            // expected to read 0.
            var ok = Serialization.SerializeXMLWithContractSerializer<SimpleServiceResponse>(new SimpleServiceResponse(), out _);
            using (var server = new LocalServer(path => ok))
            {
                var svc = ProxyFor(server.Url);

                Assert.Equal(0, svc.SendCrashReport(new CrashReportData { ErrorMessage = "capture crashed" }).Error.Code);
                Assert.Equal(0, svc.SendProductLog(new LogReportData { Log = "last log lines" }).Error.Code);

                // The crash report and product log are posted, in order, to their own paths under
                // the service.
                Assert.Equal(new[] { "/WS/ClientDiagnosticService/Service.svc/crashreport", "/WS/ClientDiagnosticService/Service.svc/productlog" },
                    server.Requests.Select(r => r.Path));
                Assert.Contains("capture crashed", server.Requests[0].Body);
                Assert.Contains("last log lines", server.Requests[1].Body);
                // Both requests must carry the proxy's issue ID in the IssueIdRequest header.
                Assert.All(server.Requests, r => Assert.Equal(svc.IssueId,
                    REST.GetObjectFromRestCallHeaders<ServiceIssueMessage>(r.Headers, REST.RESTRequestHeaderId.IssueIdRequest).IssueId));
            }
        }

        [Fact]
        public void UnreachableServiceRaisesTheWebExceptionTheErrorDialogCatches()
        {
            // FreePort releases the port it finds, and nothing is started on it, so the connection
            // is expected to fail with a WebException.
            var svc = ProxyFor("http://127.0.0.1:" + LocalServer.FreePort());

            Assert.Throws<WebException>(() => svc.SendProductLog(new LogReportData { Log = "x" }));
        }
    }
}
