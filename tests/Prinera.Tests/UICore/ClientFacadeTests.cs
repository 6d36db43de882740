/*
 * Drives ClientFacade through a hand-written IMediaPlayerClient: device enumeration, an audio
 * recording that is then trimmed, and a webcam recording at a chosen resolution. Each test gets a
 * fresh PlayerClient and facade, built after AppHost.Settings has been read. Recordings go through
 * the Record helper, which sets the output file and media type, issues the Record and Stop
 * commands 200 ms apart and returns what RecordingCompleted reported. The client supplies the
 * output name and storage path, so tests steer where files land by setting MediaOutputFileName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Prinera.Contracts.Metadata;
using Prinera.Tests.Contracts;
using Prinera.UI.Core.MediaManager;
using Prinera.UI.Core.MediaPlayer;
using Prinera.Utilities.UI;
using Xunit;

namespace Prinera.Tests.UICore
{
    /// <summary>Runs under Xvfb: the facade drives the WinForms countdown player as 011's MediaPlayerClient holds it. The preview
    /// window is a fake: WebCamPreviewPlayer places itself through Prinera.Utilities.UI.WindowHandler, which holds WPF fields.</summary>
    [Collection("App")]
    public class ClientFacadeTests
    {
        /// <summary>
        /// Hands the facade a real MediaPlayerControl and the Preview below; the load, play and
        /// stop members do nothing and return false, and GetMediaOutputFilename returns whatever
        /// the test last set, whatever the media type.
        /// </summary>
        class PlayerClient : IMediaPlayerClient
        {
            public IMediaPlayer MediaPlayer { get; } = new MediaPlayerControl { CountDownTime = 1 };
            public IWebCamPreviewPlayer PreviewPlayer { get; set; } = new Preview();
            public IWebCamPreviewPlayer SettingsPreviewPlayer { get; set; }
            public bool AllowMultipleRecording { get; set; }
            /// <summary>
            /// Creates the Media folder under AppHost.Dir when the client is constructed;
            /// CreateDirectory succeeds if it already exists, so every test instance shares it.
            /// </summary>
            public string MediaStoragePath { get; } = Directory.CreateDirectory(Path.Combine(AppHost.Dir, "Media")).FullName;
            public string MediaOutputFileName { get; set; }
            public string GetMediaOutputFilename(MediaType mediaType) => MediaOutputFileName;
            public bool LoadMedia(bool currentMediaFile) => false;
            public bool PlayMedia() => false;
            public bool StopMedia() => false;
            public void SetMediaCommandContext(MediaPlayerMode playerMode) { }
        }

        /// <summary>
        /// Every preview call reports success and the handle is zero, so no window is placed or
        /// shown.
        /// </summary>
        class Preview : IWebCamPreviewPlayer
        {
            public bool StartPreview() => true;
            public bool StartPreview(WindowLocation webCamPreviewLocation) => true;
            public bool StartPreview(WindowLocation webCamPreviewLocation, int selectedScreenIndex) => true;
            public bool StopPreview() => true;
            public void ToggleWebCamPreview(bool isVisible) { }
            public void NoWebCamPreview() { }
            public IntPtr PlayerHandle => IntPtr.Zero;
            public WindowLocation PlayerLocation { get; set; }
        }

        readonly PlayerClient _client = new PlayerClient();
        readonly ClientFacade _facade;

        public ClientFacadeTests()
        {
            // Read only for its side effect, so the settings are loaded before the facade is
            // constructed.
            _ = AppHost.Settings;
            _facade = new ClientFacade(_client) { LogFileStoragePath = AppHost.Dir };
        }

        [Fact]
        public void EnumeratesEngineDevicesWithTheDefaultMicrophoneFirst()
        {
            // The default entry comes first, ahead of the single microphone; only the display
            // values are compared.
            Assert.Equal(new[] { "Default Device", "PrineraAVS Stand-in Microphone" }, _facade.EnumerateAudioDevices().Select(d => d.Value));
            // Video devices are keyed by index, with the one camera at 0.
            Assert.Equal(new[] { new KeyValuePair<int, string>(0, "PrineraAVS Stand-in Camera") }, _facade.EnumerateVideoDevices());
        }

        bool? Record(MediaType mediaType, string name)
        {
            bool? saved = null;
            // saved is read as soon as Stop returns, so a test passes only if RecordingCompleted
            // has fired by then; Assert.True fails on a null result.
            _facade.RecordingCompleted += (s, e) => saved = e.RecordingSaved;
            _client.MediaOutputFileName = Path.Combine(_client.MediaStoragePath, name);
            _facade.CurrentMediaType = mediaType;
            Assert.True(_facade.ExecuteMediaCommand(MediaPlayerMode.Record));
            // Lets the recording run for 200 ms so the duration checks of more than 0.1 seconds
            // have something to measure.
            Thread.Sleep(200);
            Assert.True(_facade.ExecuteMediaCommand(MediaPlayerMode.Stop));
            return saved;
        }

        [Fact]
        public void VoiceRecordingStartedAndStoppedByCommandIsSavedAndThenTrimmed()
        {
            Assert.True(Record(MediaType.Audio, "Audio-1.mp4"));
            var file = _client.MediaOutputFileName;
            Assert.True(_facade.GetMediaDuration(file, true) > 0.1);

            var trimmed = new ManualResetEventSlim();
            _facade.OnInformationMessage += (s, e) =>
            {
                // Trimming counts as finished when a trim callback message carries the text 100.
                if (e.InfoMessage.MessageType == InformationMessageType.MediaTrimCallback && e.InfoMessage.Message == "100") trimmed.Set();
            };
            // The trimmed output goes next to the source, at the source path plus .mp4, which the
            // next two lines read and release.
            _facade.MediaTrimProcessStart(file, new[] { 0, 1 }, 2);
            Assert.True(trimmed.Wait(5000));
            // Equal text shows the trimmed output has the same content as the recording.
            Assert.Equal(File.ReadAllText(file), File.ReadAllText(file + ".mp4"));
            _facade.MediaTrimProcessStop(file + ".mp4");
        }

        [Fact]
        public void WebcamRecordingUsesTheSelectedCameraAndResolution()
        {
            // Resolution index 1 is expected to produce a 1280 by 720 file, checked below.
            _facade.CameraOutputResolution = 1;
            Assert.True(Record(MediaType.Webcam, "Webcam-1.mp4"));
            uint width = 0, height = 0;
            // Width and height come back through the ref arguments, which start at zero so a
            // failed read cannot pass.
            _facade.GetMediaDimensions(_client.MediaOutputFileName, ref width, ref height);
            Assert.Equal((1280u, 720u), (width, height));
            Assert.True(_facade.GetMediaDuration(_client.MediaOutputFileName, true) > 0.1);
        }
    }
}
