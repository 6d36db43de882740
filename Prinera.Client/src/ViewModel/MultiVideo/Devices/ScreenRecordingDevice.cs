/*
 * Records a monitor, optionally with a webcam, through an IRecordingServer channel. The
 * constructor only stores settings. On start, the channel is a RecordingServer taken from
 * RecordingPool when MultiProcess is set, or an in-process RecordingDeviceManagerProxy otherwise,
 * and screen recording is then started on it. Save and cancel stop through the same channel and
 * return any pooled server. IsStreamReady and SetMultiVideoToken use _channel, which is assigned
 * only in OnStartRecording, so they need StartRecording first.
 */
using static Prinera.Client.Model.RecordingPool;
using Prinera.Client.Model;
using Prinera.Client.Utilities;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Metadata;
using Prinera.Contracts.Utilities;
using Prinera.Utilities.PInvoke;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Prinera.Client.ViewModel.MultiVideo.Devices
{
    public class ScreenRecordingDevice : AbstractDevice
    {
        readonly int _audioDevice;
        /// <summary>
        /// A null value asks for no capture area.
        /// </summary>
        PrineraAVSPInvoke.LPRECT _rect;
        IntPtr _webcamHandle;
        string _audioStream;
        RecordingServer _server;
        IRecordingServer _channel;

        public int Webcam { get; set; }
        public int WebcamResolution { get; set; }
        public bool IsScreenAndWebcam { get; set; }

        public ScreenRecordingDevice(int screen, bool hq, int audioDevice, string session, Point[] area = null, int webcam = -1, int webcamResolution = 0, IntPtr? webcamHandle = default(IntPtr?))
            : base(session)
        {
            _audioDevice = audioDevice;
            HighQuality = hq;
            // A webcam index of -1 means no webcam, which makes the media type plain Screen.
            MediaType = webcam == -1 ? MediaType.Screen : MediaType.ScreenWebcam;
            Device = screen;
            DeviceName = "Screen Capture";
            // area[0] gives left and top and area[1] gives right and bottom, so the array needs at
            // least two points.
            if (area != null)
                _rect = new PrineraAVSPInvoke.LPRECT()
                {
                    left = area[0].X,
                    top = area[0].Y,
                    bottom = area[1].Y,
                    right = area[1].X
                };
            else
                _rect = null;
            IsScreenAndWebcam = webcam != -1;
            Webcam = webcam;
            WebcamResolution = webcamResolution;
            _webcamHandle = webcamHandle ?? IntPtr.Zero;
        }

        protected override void OnStartRecording()
        {
            if (MultiProcess)
            {
                _server = RecordingPool.Instance.Take();
                // If the pooled server's channel closes, the save hook runs, which stops recording
                // and frees the server.
                _server.OnChannelClosed = () => { OnSaveRecording(); };
                _channel = _server.Channel;

                var _logger = AppComposer.Resolve<ILogger>();
                _logger.Log("Screen will be recorded in Process = " + _server.ID + " for " + OutputFile);
            }
            else
                _channel = new RecordingDeviceManagerProxy();

            // In a terminal-server session, baseline mode is forced and audio goes to a separate
            // .wav with a new GUID name in the output folder.
            bool isTS = SystemInformation.TerminalServerSession;
            bool useBaseline = ((ForceBaseline || AppSettings.Instance.GetValue<bool>("USE_BASELINE")) || isTS);
            _audioStream = null;
            if (isTS)
                _audioStream = Path.Combine(Path.GetDirectoryName(OutputFile), Guid.NewGuid() + ".wav");
            var result = _channel.StartScreenRecording(Device, _rect, HighQuality, Webcam, _webcamHandle, _audioDevice, OutputFile, useBaseline, _audioStream, WebcamResolution, IsMultiVideo, RecordSystemAudio, SystemAudioSource);
            // By this point the base class has already set its started flag, so a failed start
            // cannot be retried on the same instance.
            if (!result.Item1)
                throw new Exception("Failed to start recording");
            // If the server reports no separate audio (Item2 false), the path is cleared so that
            // save does not try a merge.
            if (isTS && !result.Item2)
                _audioStream = null;
        }

        protected override void OnPauseRecording()
        {
            _channel.PauseScreenRecording();
        }

        protected override void OnResumeRecording()
        {
            _channel.ResumeScreenRecording();
        }

        protected override void OnCancelRecording()
        {
            _channel.StopScreenRecording(false, null, null);
            if (_server != null)
                RecordingPool.Instance.Free(_server);
        }

        protected override void OnSaveRecording()
        {
            // The separate audio file is merged into OutputFile only when one was kept at start.
            if (_audioStream != null)
                _channel.StopScreenRecording(true, OutputFile, _audioStream);
            else
                _channel.StopScreenRecording(false, null, null);

            if (_server != null)
                RecordingPool.Instance.Free(_server);
        }

        public override bool IsStreamReady()
        {
            return _channel.IsScreenReady();
        }

        public override void SetMultiVideoToken()
        {
            _channel.SetScreenReady();
        }
    }
}
