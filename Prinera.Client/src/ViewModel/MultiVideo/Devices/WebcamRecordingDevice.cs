/*
 * Records a webcam through an IRecordingServer channel, either a pooled RecordingServer when
 * MultiProcess is set or the in-process proxy. At start it takes a preview handle from the
 * constructor or, failing that, from a WebcamWrapper created on demand. In multi-process mode,
 * when not also recording the screen, it asks the server to show a 200-pixel-high window sized to
 * the resolution's aspect ratio. After a successful start it stores the webcam's symbolic name.
 * Save and cancel are identical: stop, hide any shown window, free the server.
 */
namespace Prinera.Client.ViewModel.MultiVideo.Devices
{
    using static Prinera.Client.Model.RecordingPool;
    using Prinera.Client.Model;
    using Prinera.Client.Properties;
    using Prinera.Client.ViewModel.Base;
    using Prinera.Client.Views.MultiVideo;
    using Prinera.WebcamController;
    using Prinera.Contracts;
    using Prinera.Contracts.Interfaces;
    using Prinera.Contracts.Metadata;
    using Prinera.Contracts.Utilities;
    using System;
    using System.Windows;

    public class WebcamRecordingDevice : AbstractDevice
    {
        readonly int _audioDevice;
        readonly IntPtr _previewHandle;
        RecordingServer _server;
        IRecordingServer _channel;

        public WebcamRecordingDevice(int device, WebcamResolution resolution, int audioDevice, string session, IntPtr? previewHandle = default(IntPtr?)) : base(session)
        {
            Device = device;
            MediaType = MediaType.Webcam;
            Resolution = resolution;
            _audioDevice = audioDevice;
            _previewHandle = previewHandle ?? IntPtr.Zero;
        }

        /// <summary>
        /// Can be assigned from outside. It is created here only when no preview handle was given
        /// and none is set.
        /// </summary>
        public WebcamWrapper Preview { get; set; }
        public WebcamResolution Resolution { get; set; }
        public bool RecordingScreen { get; set; }

        public int RecordingLocalIndex { get; set; }
        public string DBCCName { get; private set; }

        /// <summary>
        /// Needs StartRecording first, because _channel is assigned there.
        /// </summary>
        public bool IsAudioDeviceLost()
        {
            return _channel.IsWebcamAudioDeviceLost(Device);
        }

        protected override void OnStartRecording()
        {
            var _logger = Prinera.Contracts.Utilities.DependencyInjector.Resolve<Prinera.Contracts.Interfaces.ILogger>();
            IntPtr handle = _previewHandle;
            if (handle == IntPtr.Zero)
            {
                if (Preview == null)
                    Preview = new WebcamWrapper();
                handle = Preview.CameraHandle;
            }

            // Baseline mode applies when forced, when the USE_BASELINE setting is on, or in a
            // terminal-server session.
            bool useBaseline = (ForceBaseline || AppSettings.Instance.GetValue<bool>("USE_BASELINE") || System.Windows.Forms.SystemInformation.TerminalServerSession);
            if (MultiProcess)
            {
                _server = RecordingPool.Instance.Take();
                _server.OnChannelClosed = () => { OnSaveRecording(); };
                _channel = _server.Channel;
                if (!RecordingScreen)
                {
                    float height = 200, width = 0;
                    // Index -2 gives 4:3, so width is about 266. Index -1 gives 16:9, about 354. A
                    // non-negative index uses the real size, so 1280x720 gives 355.55, cast to
                    // 355. Any other negative index leaves the width at 0.
                    if (Resolution.Index == -2)
                    {
                        width = (1.33f * height);
                    }
                    else if (Resolution.Index == -1)
                    {
                        width = (1.77f * height);
                    }
                    else if (Resolution.Index >= 0)
                    {
                        width = Resolution.Width / (float)Resolution.Height * height;
                    }
                    // DeviceName and RecordingLocalIndex must be set before start, because they
                    // are sent with the window request here.
                    _channel.Show(true, DeviceName, (int)width, (int)height, RecordingLocalIndex);
                }

                _logger.Log("Webcam Device = " + Device + " [" + DeviceName + "] will be recorded in Process = " + _server.ID + " for " + OutputFile);
            }
            else
                _channel = new RecordingDeviceManagerProxy();
            if (!_channel.StartWebcamRecording(handle, Resolution.Stream, Resolution.Index, Device, _audioDevice, OutputFile, useBaseline, IsMultiVideo, RecordSystemAudio, SystemAudioSource))
                throw new Exception("Failed to start webcam recording");
            // Queried only after the start succeeded; a failed start throws before this line.
            DBCCName = _channel.GetWebcamSymbolicName(Device);
        }

        protected override void OnPauseRecording()
        {
            _channel.PauseWebcamRecording(Device);
        }

        protected override void OnResumeRecording()
        {
            _channel.ResumeWebcamRecording(Device);
        }

        protected override void OnCancelRecording()
        {
            _channel.StopWebcamRecording(Device);
            // The window is hidden under the same condition that showed it in OnStartRecording.
            if (MultiProcess && !RecordingScreen)
                _channel.Show(false, string.Empty, 0, 0, 0);
            if (_server != null)
                RecordingPool.Instance.Free(_server);
        }

        protected override void OnSaveRecording()
        {
            _channel.StopWebcamRecording(Device);
            if (MultiProcess && !RecordingScreen)
                _channel.Show(false, string.Empty, 0, 0, 0);
            if (_server != null)
                RecordingPool.Instance.Free(_server);
        }

        public override bool IsStreamReady()
        {
            return _channel.IsWebcamReady(Device);
        }

        public override void SetMultiVideoToken()
        {
            _channel.SetWebcamReady(Device);
        }
    }
}
