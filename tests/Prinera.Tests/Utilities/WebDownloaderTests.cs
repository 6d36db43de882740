/*
 * Checks WebDownloader against a LocalServer: a download lands in the target file and the server
 * sees the requested path, and a request to a port with no server started on it is reported as
 * incomplete. Fetch initializes the downloader with the file, starts the download, then waits up
 * to 10 seconds for DownloadComplete.
 */
using System.IO;
using System.Threading;
using Prinera.Tests.Shared;
using Prinera.Utilities.Networking.Downloader;
using Xunit;

namespace Prinera.Tests.Utilities
{
    public class WebDownloaderTests
    {
        static bool? Fetch(string url, string file)
        {
            bool? complete = null;
            var done = new ManualResetEvent(false);
            var downloader = new WebDownloader();
            downloader.Initialize(file);
            downloader.Download(url);
            // Subscribed after Download, as 010's ApplicationUpdater does.
            downloader.DownloadComplete += (s, e) => { complete = e.IsDownloadComplete; done.Set(); };
            // The wait's result is ignored; on timeout complete stays null, which fails both
            // Assert.True and Assert.False.
            done.WaitOne(10000);
            return complete;
        }

        [Fact]
        public void DownloadsIntoTheTargetFile()
        {
            using (var server = new LocalServer(path => "installer bytes"))
            {
                var file = Path.GetTempFileName();
                Assert.True(Fetch(server.Url + "/setup.msi", file));
                Assert.Equal("installer bytes", File.ReadAllText(file));
                Assert.Equal("/setup.msi", server.Requests[0].Path);
            }
        }

        [Fact]
        public void AFailedDownloadIsReportedIncomplete()
        {
            // Expects a completion event carrying false, not a timeout, when the connection fails.
            Assert.False(Fetch("http://127.0.0.1:" + LocalServer.FreePort() + "/setup.msi", Path.GetTempFileName()));
        }
    }
}
