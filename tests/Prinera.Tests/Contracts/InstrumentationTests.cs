/*
 * Checks the instrumentation service resolved from the container. Usage logged in a new session is
 * written to its XML file, and Upload calls an authorize endpoint, then posts the usage with the
 * returned token to a track endpoint on a LocalServer. A damaged file and an unreachable service
 * must still signal the returned wait handle.
 */
using System.IO;
using System.Linq;
using Prinera.ClientServerShared.Utilities;
using Prinera.Contracts.Instrumentation;
using Prinera.Contracts.Instrumentation.DataContracts;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Utilities;
using Prinera.Tests.Shared;
using Xunit;

namespace Prinera.Tests.Contracts
{
    [Collection("App")]
    public class InstrumentationTests
    {
        /// <summary>
        /// Builds a data-contract XML body for LocalServer to return; the out value is discarded.
        /// </summary>
        static string Xml<T>(T value)
        {
            string _;
            return Serialization.SerializeXMLWithContractSerializer<T>(value, out _);
        }

        [Fact]
        public void UsageIsSavedToItsFileAndUploadedToTheTrackingService()
        {
            var file = Path.Combine(AppHost.Dir, "Instrumentation.xml");
            var instrumentation = DependencyInjector.Resolve<IInstrumentation>();
            instrumentation.LoadFile(file);
            instrumentation.StartNewSession();
            instrumentation.LogVideoUsage(new VideoUsage { VideoType = "ScreenCapture", Duration = 42 });
            instrumentation.Save(file);
            Assert.Equal(42, InstrumentationDataSet.LoadFrom(file).InstrumentationData.Single().AppUsage.Recordings.Single().Duration);

            var token = Xml(new AccessTokenResponse { Token = "token-1" });
            var ok = Xml(new TrackingServiceResponse());
            // Paths ending in /authorize get the token response, and every other path gets an
            // empty tracking response.
            using (var server = new LocalServer(path => path.EndsWith("/authorize") ? token : ok))
            {
                AppHost.Settings["TRACKING_SERVER"] = server.Url + "/WS/PrineraTrackingService/Service.svc";
                // The 20-second limit on the wait handle makes a hang fail the test instead of
                // blocking it.
                Assert.True(instrumentation.Upload().WaitOne(20000));

                // Request 0 is the authorize call, carrying the partner name; request 1 is the
                // track call, carrying the token and the logged usage.
                Assert.Equal("/WS/PrineraTrackingService/Service.svc/track", server.Requests[1].Path);
                Assert.Contains("Ixnelix", server.Requests[0].Body);
                Assert.Contains("token-1", server.Requests[1].Body);
                Assert.Contains("ScreenCapture", server.Requests[1].Body);
            }
            instrumentation.Save(file);
            Assert.Single(InstrumentationDataSet.LoadFrom(file).InstrumentationData);
        }

        [Fact]
        public void DamagedFileAndUnreachableServiceStillReleaseTheWaiter()
        {
            var file = Path.Combine(AppHost.Dir, "Damaged.xml");
            File.WriteAllText(file, "<InstrumentationDataSet>");
            var instrumentation = DependencyInjector.Resolve<IInstrumentation>();
            instrumentation.LoadFile(file);
            instrumentation.StartNewSession();
            instrumentation.LogVideoUsage(new VideoUsage { VideoType = "Webcam", Duration = 7 });
            // FreePort yields a port nothing listens on, so the upload cannot reach any service.
            AppHost.Settings["TRACKING_SERVER"] = "http://127.0.0.1:" + LocalServer.FreePort();

            Assert.True(instrumentation.Upload().WaitOne(20000));
            // the usage that could not be sent is kept once
            instrumentation.Save(file);
            Assert.Single(InstrumentationDataSet.LoadFrom(file).InstrumentationData);
        }
    }
}
