/*
 * Tests MediaMetadataUpdater against a LocalServer that returns canned SOAP responses. The test
 * client certificate is installed and the SecurityManager initialized without a blob before each
 * test. Service queues the error codes the server returns, one per request, in order. Checks then
 * inspect the recorded request bodies for what was sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinera.Client.ViewModel.MediaManager;
using Prinera.ClientServerShared.ProductService;
using Prinera.ClientServerShared.ServiceResponse;
using Prinera.Contracts.Metadata;
using Prinera.Security;
using Prinera.Tests.Security;
using Prinera.Tests.Shared;
using Xunit;

namespace Prinera.Tests.Services
{
    [Collection("App")]
    public class MediaMetadataUpdaterTests : IDisposable
    {
        const string MetadataNs = "http://www.prinera.com/services/namespace/IMediaMetadataService";
        readonly TestCertificate _certificate = new TestCertificate();
        /// <summary>
        /// Built with a null proxy factory, since these tests only need it for signing requests.
        /// </summary>
        readonly SecurityManager _security = new SecurityManager(null);

        public MediaMetadataUpdaterTests() => Assert.True(_security.Initialize(out var error, Guid.NewGuid().ToString(), null), error?.ToString());

        public void Dispose() => _certificate.Dispose();

        /// <summary>
        /// One recording per given state, each with a new GUID ID, in the order given.
        /// </summary>
        static RecordingSessionMetadata Session(params UploadState[] states) => new RecordingSessionMetadata
        {
            Title = "Quarterly review",
            Recordings = states.Select(x => new RecordingSessionMedia { ID = Guid.NewGuid().ToString(), UploadState = x }).ToArray()
        };

        /// <summary>
        /// Each request dequeues the next code. A request beyond the queue throws inside the
        /// listener thread, which ends that server's loop.
        /// </summary>
        static LocalServer Service(string operation, params int[] codes)
        {
            var answers = new Queue<int>(codes);
            return new LocalServer(path => TestCertificate.SoapAnswer(MetadataNs, operation, new SimpleServiceResponse { Error = new ServiceError { Code = answers.Dequeue() } }));
        }

        MediaMetadataUpdater Updater(LocalServer server) => new MediaMetadataUpdater(() => new MediaMetadataServiceClient { EndpointAddress = server.Url + "/MediaMetadataService.svc" }, _security);

        [Fact]
        public void UpdateSendsTheEditedDetailsOfThePrimaryMedia()
        {
            var session = Session(UploadState.Uploaded);
            session.ExtensionData["Privacy"] = MediaPrivacyType.Private;
            // The addresses arrive as one comma-and-space separated string.
            session.ExtensionData["AllowedEmails"] = "ann@example.test, bob@example.test";
            using (var server = Service("EditMediaMetadata", 0))
            {
                // Update returns the code from the service's answer, here 0.
                Assert.Equal(0, Updater(server).Update(session));

                var body = server.Requests.Single().Body;
                Assert.Contains(session.Recordings[0].ID, body);
                Assert.Contains("Quarterly review", body);
                Assert.Contains("Private", body);
                // The second address appears as a whole element value, so the list was split and
                // trimmed.
                Assert.Contains(">bob@example.test<", body);
                Assert.Contains("ClientCertSignature", body);
            }
        }

        [Fact]
        public void ServerDeleteRemovesOnlyUploadedMediaAndStopsAtTheFirstServiceError()
        {
            // Four recordings with the second not uploaded. Only recordings 0 and 2 are sent: the
            // first answer is 0, the second is 7, and sending stops there, so recording 3 is never
            // sent.
            var session = Session(UploadState.Uploaded, UploadState.NotUploaded, UploadState.Uploaded, UploadState.Uploaded);
            using (var server = Service("DeleteMediaMetadata", 0, 7, 0))
            {
                // The first non-zero service code, 7, is returned.
                Assert.Equal(7, Updater(server).ServerDelete(session));

                Assert.Equal(2, server.Requests.Count);
                Assert.Contains(session.Recordings[0].ID, server.Requests[0].Body);
                Assert.Contains(session.Recordings[2].ID, server.Requests[1].Body);
            }
        }
    }
}
