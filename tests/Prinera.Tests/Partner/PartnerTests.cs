/*
 * Loads the partner plug-in into the shared host and runs it against a PartnerPlatform server on a
 * free loopback port. PartnerFixture builds the server once for the test class, and every test
 * instance signs in through a login link the server issues. The tests cover the services the
 * plug-in registers, sign-in from a link and from stored credentials in a separate process,
 * refusal of an incomplete config, and session upload with a child video and slides. They also
 * cover resending a retried chunk, abort, the licence gate on multi-recording sessions, and
 * hash-checked update downloads.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Ixnelix;
using PartnerExtensions.Ixnelix;
using PartnerExtensions.Ixnelix.Authentication;
using PartnerExtensions.Ixnelix.HttpUploader;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Interfaces.Authentication;
using Prinera.Contracts.Interfaces.Info;
using Prinera.Contracts.Interfaces.MediaUploads;
using Prinera.Contracts.Interfaces.Updates;
using Prinera.Contracts.Metadata;
using Prinera.Contracts.Utilities;
using Prinera.Tests.Contracts;
using StandInServer;
using Xunit;

namespace Prinera.Tests.Partner
{
    // The partner plug-in loaded by file name into the shared test host, against the platform stand-in on 127.0.0.1.
    public class PartnerFixture : IDisposable
    {
        /// <summary>
        /// The platform server; tests read what it stored through Of, Items and ConfigRequests.
        /// </summary>
        public readonly PartnerPlatform Server;
        /// <summary>
        /// Folder handed to the server for update files, created when the field is initialized.
        /// </summary>
        public readonly string Updates = Directory.CreateDirectory(Path.Combine(AppHost.Dir, "updates")).FullName;

        /// <summary>
        /// Clears stored profiles and loads the plug-in through the example host, then picks a free
        /// loopback port by binding a listener to port 0 and releasing it before the server starts
        /// on that port.
        /// </summary>
        public PartnerFixture()
        {
            AppHost.WithNoProfiles();
            PartnerExample.Program.LoadExtension();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new PartnerPlatform(port, Updates);
            Server.Start();
        }

        /// <summary>
        /// Downloads the server's login page for the user and puts the link scheme in front of the
        /// text of the div whose id is configuri; ConfigMissingARequiredFieldIsRefused treats that
        /// text as a base64-encoded config URI.
        /// </summary>
        public string Link(string user)
        {
            var page = new WebClient().DownloadString(Server.BaseUrl + "/login?user=" + user);
            return "ixnelix-lc://" + XDocument.Parse(page).Descendants("div").Single(x => (string)x.Attribute("id") == "configuri").Value;
        }

        // As the client's login window does: the link goes in IXNELIX_CONFIG_URL, then the partner signs in.
        public AuthenticationBlob SignIn(string link)
        {
            AppHost.Settings["IXNELIX_CONFIG_URL"] = link;
            try { return PartnerExample.Program.SignIn(); }
            finally { AppHost.Settings["IXNELIX_CONFIG_URL"] = null; }
        }

        public void Dispose() => Server.Dispose();
    }

    [Collection("App")]
    public class PartnerTests : IClassFixture<PartnerFixture>
    {
        readonly PartnerFixture _f;
        /// <summary>
        /// Resolved as each test instance is built, after the fixture has loaded the plug-in, so
        /// this is the partner's Uploader.
        /// </summary>
        readonly IUploader _uploader = DependencyInjector.Resolve<IUploader>();

        /// <summary>
        /// Every test starts signed in, which puts the server's API URL and a Lite licence into
        /// AppSettings.
        /// </summary>
        public PartnerTests(PartnerFixture f)
        {
            _f = f;
            Assert.Equal(AuthenticationResult.Success, f.SignIn(f.Link("ann@example.test")).Result);
        }

        /// <summary>
        /// Writes one file of seeded random bytes per size into a new media/&lt;guid&gt; folder as
        /// 0.mp4, 1.mp4 and so on. It sets MEDIA_STORAGE_LOCATION to the media folder so each
        /// RelativePath resolves, and marks every recording as screen media.
        /// </summary>
        RecordingSessionMetadata Session(params int[] sizes)
        {
            var id = Guid.NewGuid().ToString("N");
            var dir = Directory.CreateDirectory(Path.Combine(AppHost.Dir, "media", id)).FullName;
            AppHost.Settings["MEDIA_STORAGE_LOCATION"] = Path.GetDirectoryName(dir);
            return new RecordingSessionMetadata
            {
                SessionID = id, Title = id,
                Recordings = sizes.Select((size, i) =>
                {
                    File.WriteAllBytes(Path.Combine(dir, i + ".mp4"), Bytes(size, i));
                    return new RecordingSessionMedia { ID = i.ToString(), DeviceName = "cam" + i, MediaType = MediaType.Screen, RelativePath = Path.Combine(id, i + ".mp4") };
                }).ToArray()
            };
        }

        /// <summary>
        /// Seeding Random makes the bytes repeatable, so a test can rebuild the expected content,
        /// as the retried-chunk test does.
        /// </summary>
        static byte[] Bytes(int size, int seed)
        {
            var data = new byte[size];
            new Random(seed).NextBytes(data);
            return data;
        }

        /// <summary>
        /// Polls every 10 ms for up to 60 seconds while the result is None, then returns the latest
        /// progress whatever it is.
        /// </summary>
        UploadProgress Finish(string session)
        {
            var watch = Stopwatch.StartNew();
            while (_uploader.GetProgress(session).Result == UploadResult.None && watch.Elapsed.TotalSeconds < 60) Thread.Sleep(10);
            return _uploader.GetProgress(session);
        }

        /// <summary>
        /// Looks up a media entry by its name field; null if there is none, and SingleOrDefault
        /// throws if there are several.
        /// </summary>
        PartnerPlatform.Item Entry(string name) => _f.Server.Of("media").SingleOrDefault(x => x.Fields["name"] == name);

        static string Sha(string file) => PartnerPlatform.Sha256(File.ReadAllBytes(file));

        [Fact]
        public void PluginLoadedByFileNameRegistersThePartnerServices()
        {
            // After LoadExtension the container returns the plug-in's types in place of AppHost's
            // own registrations.
            Assert.IsType<Uploader>(DependencyInjector.Resolve<IUploader>());
            Assert.IsType<AuthenticationHelper>(DependencyInjector.Resolve<IAuthenticateUser>());
            Assert.IsType<AppUpdateMonitor>(DependencyInjector.Resolve<IAppUpdateMonitor>());
            Assert.Equal("Ixnelix", DependencyInjector.Resolve<IInformation>().ExtensionInfo().Partner);
        }

        [Fact]
        public void SignInFromALinkKeepsTheConfigAndStoredCredentialsSignInAgainInAnotherRun()
        {
            // The sign-in in the constructor has already stored the user, the service URL and the
            // licence type.
            Assert.Equal("ann@example.test", AppHost.Settings["USER_EMAIL"]);
            Assert.Equal(_f.Server.BaseUrl + "/api", AppHost.Settings[CustomKeys.ServiceUrl]);
            Assert.Equal(ClientLicenseTypes.Lite, AppHost.Settings[CustomKeys.ClientLicenseType]);

            // Stored credentials are read only when the program is started without a link: a run of the example host without arguments.
            var reads = _f.Server.ConfigRequests;
            // Runs the example host under mono from the test output folder, with the test folder
            // as working directory, so it reads the profile saved here; a host still running after
            // 60 seconds is killed.
            var host = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PartnerExample.exe") + "\"")
                { WorkingDirectory = AppHost.Dir, UseShellExecute = false, RedirectStandardOutput = true });
            if (!host.WaitForExit(60000)) host.Kill();
            Assert.Contains("Sign-in: Success as ann@example.test", host.StandardOutput.ReadToEnd());
            // A higher config request count shows the separate run fetched the config from the
            // server again.
            Assert.True(_f.Server.ConfigRequests > reads);
        }

        [Fact]
        public void ConfigMissingARequiredFieldIsRefused()
        {
            // Strips the scheme prefix and base64-decodes the rest into the config URI, then
            // downloads that config and removes its entryUrl element.
            var uri = Encoding.UTF8.GetString(Convert.FromBase64String(_f.Link("bob@example.test").Substring("ixnelix-lc://".Length)));
            var config = XDocument.Parse(new WebClient().DownloadString(uri));
            config.Root.Element("entryUrl").Remove();
            var file = Path.Combine(AppHost.Dir, "config.xml");
            config.Save(file);

            // The edited copy is offered through a file URI wrapped the same way, so the plug-in
            // reads a config without entryUrl.
            var blob = _f.SignIn("ixnelix-lc://" + Convert.ToBase64String(Encoding.UTF8.GetBytes(new Uri(file).AbsoluteUri)));
            Assert.Equal(AuthenticationResult.Failed, blob.Result);
            Assert.Null(blob.AuthData);
        }

        [Fact]
        public void UploadSendsTheSessionInChunksAndItsChildVideoAndSlidesReachTheEntry()
        {
            var session = Session(32 * 1024 * 1024);
            _uploader.Upload(session);
            var progress = Finish(session.SessionID);
            Assert.Equal(UploadResult.Success, progress.Result);
            Assert.Equal(100, progress.Progress);
            var entry = Entry(session.Title);
            // The stored entry data hashes like the source file, and the session is marked
            // Uploaded with a URL built from the server base and the entry id.
            Assert.Equal(Sha(session.Recordings[0].GetFullFilePath()), PartnerPlatform.Sha256(entry.Data.ToArray()));
            Assert.Equal(UploadState.Uploaded, session.UploadStatus);
            Assert.Equal(_f.Server.BaseUrl + "/entries/" + entry.Id, session.URL);

            // A second video and the slides go through the same calls the session loop makes past the licence gate.
            var files = Session(20 * 1024 * 1024, 3000).Recordings.Select(x => x.GetFullFilePath()).ToArray();
            // ParentEntryId ties the child to the session's entry, and the server stores it as the
            // parentEntryId field.
            using (var video = File.OpenRead(files[0]))
                UploadHelper.UploadVideo(video, new IxnelixMediaEntry { Name = "cam1", MediaType = IxnelixMediaType.VIDEO, ParentEntryId = entry.Id }, CancellationToken.None, p => { });
            // The slide becomes a thumb cue point at 1500 on the entry, and its image becomes a
            // thumbasset linked to that cue point by cuePointId.
            using (var slide = File.OpenRead(files[1]))
                UploadHelper.UploadSlide(slide, entry.Id, new IxnelixThumbCuePoint { Title = "Slide 1", StartTime = 1500, EntryId = entry.Id, SubType = IxnelixThumbCuePointSubType.SLIDE }, CancellationToken.None, p => { });

            Assert.Equal(Sha(files[0]), PartnerPlatform.Sha256(Entry("cam1").Data.ToArray()));
            Assert.Equal(entry.Id, Entry("cam1").Fields["parentEntryId"]);
            var cue = _f.Server.Of("cuepoint").Single(x => x.Fields["entryId"] == entry.Id);
            Assert.Equal("1500", cue.Fields["startTime"]);
            var asset = _f.Server.Of("thumbasset").Single(x => x.Fields["cuePointId"] == cue.Id);
            Assert.Equal(Sha(files[1]), PartnerPlatform.Sha256(asset.Data.ToArray()));
        }

        [Fact]
        public void ARetriedChunkIsSentFromItsStart()
        {
            // Takes a platform client from the signed-in KS manager and opens a 1000-byte upload
            // token directly, outside any session upload.
            var client = new UploadHelper.KSManager().Client;
            var token = client.UploadTokenService.Add(new IxnelixUploadToken { FileName = "chunk", FileSize = 1000 });
            var chunk = new UploadHelper.ChunkData { Stream = new UploadHelper.ProgressMemStream(Bytes(1000, 5)), Final = true };
            chunk.Stream.Position = 400; // as a failed attempt leaves it
            // The stored data hashes like all 1000 bytes, not the 600 after position 400, so
            // UploadChunk rewinds the stream before sending.
            UploadHelper.UploadChunk(client, chunk, token.Id, CancellationToken.None);
            Assert.Equal(PartnerPlatform.Sha256(Bytes(1000, 5)), PartnerPlatform.Sha256(_f.Server.Items[token.Id].Data.ToArray()));
        }

        [Fact]
        public void AbortStopsTheUploadAndLeavesNoEntry()
        {
            // A 64 MB recording, so bytes are still being sent for a while before the upload can
            // finish.
            var session = Session(64 * 1024 * 1024);
            _uploader.Upload(session);
            // Polls every 1 ms for up to 60 seconds until some bytes have been sent, so Abort hits
            // an upload in progress.
            var watch = Stopwatch.StartNew();
            while (_uploader.GetProgress(session.SessionID).BytesUploaded == 0 && watch.Elapsed.TotalSeconds < 60) Thread.Sleep(1);
            _uploader.Abort(session.SessionID);

            // A cancelled upload leaves no entry on the server, and the session stays NotUploaded
            // with no URL.
            Assert.Equal(UploadResult.Cancelled, Finish(session.SessionID).Result);
            Assert.False(_uploader.IsUploading(session.SessionID));
            Assert.Null(Entry(session.Title));
            Assert.Equal(UploadState.NotUploaded, session.UploadStatus);
            Assert.Null(session.URL);
        }

        [Fact]
        public void UnlicensedMultiRecordingSessionIsRefused()
        {
            // Counting upload tokens first lets the check below show that the refusal came before
            // any token was created.
            var tokens = _f.Server.Of("uploadtoken").Count();
            // Two recordings make a multi-recording session, which the Lite licence from sign-in
            // does not cover.
            var session = Session(1000, 1000);
            _uploader.Upload(session);

            Assert.Equal(UploadResult.Error, Finish(session.SessionID).Result);
            Assert.Equal(tokens, _f.Server.Of("uploadtoken").Count());
        }

        [Fact]
        public void UpdateMonitorAcceptsAMatchingHashAndRefusesAWrongOne()
        {
            var update = Path.Combine(_f.Updates, "Ixnelix_2_0_0.msi");
            File.WriteAllBytes(update, Bytes(5000, 1));
            // The details give the installed version, operating system and download target; the
            // monitor fills in Hash once it finds the update.
            var details = new UpdateDetails { OperatingSystem = "linux", MajorVersion = "1", MinorVersion = "4", BuildVersion = "0", DownloadFolder = Path.Combine(AppHost.Dir, "download"), LocalFilename = "update.msi" };
            var local = Path.Combine(details.DownloadFolder, details.LocalFilename);
            var monitor = DependencyInjector.Resolve<IAppUpdateMonitor>();
            var found = new ManualResetEventSlim();
            // The callback sets found when the monitor reports an update, and the recorded Hash
            // must equal the served file's SHA-256.
            monitor.StartMonitoring(details, found.Set);
            Assert.True(found.Wait(30000));
            Assert.Equal(Sha(update), details.Hash);

            var downloaded = new ManualResetEventSlim();
            monitor.DownloadUpdate(details, downloaded.Set);
            Assert.True(downloaded.Wait(30000));
            Assert.Equal(details.Hash, Sha(local));

            // The file changes after the feed named its hash: the download no longer matches and is dropped.
            downloaded.Reset();
            File.WriteAllBytes(update, Bytes(5000, 2));
            monitor.DownloadUpdate(details, downloaded.Set);
            // Polls for up to 30 seconds for the mismatching download to be deleted, and the
            // completion callback must not have fired for it.
            var watch = Stopwatch.StartNew();
            while (File.Exists(local) && watch.Elapsed.TotalSeconds < 30) Thread.Sleep(10);
            Assert.False(File.Exists(local));
            Assert.False(downloaded.IsSet);
        }
    }
}
