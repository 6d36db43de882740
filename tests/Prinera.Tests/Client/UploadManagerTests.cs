/*
 * Checks that UploadManager records each session it uploads in PendingUploads.xml under the test
 * folder. The record stays after the partner uploader reports success, and only RemoveSuccessful
 * deletes it and sets the session's progress back to None.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Prinera.Client.Model.Upload;
using Prinera.Contracts.Interfaces.Authentication;
using Prinera.Contracts.Interfaces.MediaUploads;
using Prinera.Contracts.Metadata;
using Prinera.Tests.Contracts;
using Prinera.Tests.Partner;
using Xunit;

namespace Prinera.Tests.Client
{
    // The client's UploadManager over the partner plug-in's uploader, against the platform stand-in on 127.0.0.1.
    [Collection("App")]
    public class UploadManagerTests : IClassFixture<PartnerFixture>
    {
        static readonly string Pending = Path.Combine(AppHost.Dir, "PendingUploads.xml");

        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts the client host and
        /// signs in through a fresh login link first.
        /// </summary>
        public UploadManagerTests(PartnerFixture f)
        {
            ClientHost.Start();
            Assert.Equal(AuthenticationResult.Success, f.SignIn(f.Link("dee@example.test")).Result);
        }

        /// <summary>
        /// Reads the file straight from disk, so assertions see what the manager persisted rather
        /// than its in-memory state.
        /// </summary>
        static string[] Saved() => PendingUploads.LoadFromFile(Pending, null).Sessions;

        [Fact]
        public void AnUploadStaysPendingOnDiskUntilRemovedAsSuccessful()
        {
            // An earlier run left a session whose recording is gone: the first use drops it.
            PendingUploads.SaveToFile(Pending, new PendingUploads { Sessions = new[] { "gone" } });
            var manager = UploadManager.Instance;
            Assert.Empty(Saved());

            var id = Guid.NewGuid().ToString("N");
            var dir = Directory.CreateDirectory(Path.Combine(AppHost.Dir, "media", id)).FullName;
            // Pointing MEDIA_STORAGE_LOCATION at the media folder lets RelativePath id/0.mp4
            // resolve to the 64 KB file written next.
            AppHost.Settings["MEDIA_STORAGE_LOCATION"] = Path.GetDirectoryName(dir);
            File.WriteAllBytes(Path.Combine(dir, "0.mp4"), new byte[64 * 1024]);
            manager.Upload(new RecordingSessionMetadata
            {
                SessionID = id, Title = id,
                Recordings = new[] { new RecordingSessionMedia { ID = "0", DeviceName = "screen", MediaType = MediaType.Screen, RelativePath = Path.Combine(id, "0.mp4") } }
            });
            Assert.Equal(new[] { id }, Saved());

            // Polls every 10 ms, giving up after 60 seconds, while the result is still None.
            var watch = Stopwatch.StartNew();
            while (manager.GetProgress(id).Result == UploadResult.None && watch.Elapsed.TotalSeconds < 60) Thread.Sleep(10);
            Assert.Equal(UploadResult.Success, manager.GetProgress(id).Result);
            // Success alone does not drop the record; the next step shows RemoveSuccessful does.
            Assert.Equal(new[] { id }, Saved());

            manager.RemoveSuccessful(id);
            Assert.Empty(Saved());
            Assert.Equal(UploadResult.None, manager.GetProgress(id).Result);
        }
    }
}
