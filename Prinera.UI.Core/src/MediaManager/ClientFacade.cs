namespace Prinera.UI.Core.MediaManager
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using Prinera.Utilities.General;
    using Prinera.Utilities.Localization;
    using Prinera.Utilities.PInvoke;

    /// <summary>
    /// One instance serves one client session. The constructor requires a client that has both
    /// players and sets up the native webcam objects, and every later call reaches the players
    /// through _mediaPlayerClient; a client assigned later through MediaPlayerClient is not checked
    /// again.
    /// </summary>
    public class ClientFacade
    {
        #region--declarations

        /// <summary>
        /// These static fields are filled once, on first use of the type, through GetConstantValue.
        /// A lookup that throws leaves an empty string, so Log then writes the timestamp directly
        /// followed by the message.
        /// </summary>
        private static readonly string _logFileFormat = ClientFacade.GetConstantValue(InternalConstantsKey.LogFileLineFormat);
        private static readonly string _mediaFileSearchCriteria = ClientFacade.GetConstantValue(InternalConstantsKey.MediaFileSearchCriteria);
        /// <summary>
        /// Separator between the media type name and the rest of a file name.
        /// GetDisplayMediaFilename, GetAbsoluteMediaFilename and GetMediaType all build or split
        /// names with it, so they agree only while the same value is used for writing and for
        /// reading.
        /// </summary>
        private static readonly string _mediaFileSepChar = ClientFacade.GetConstantValue(InternalConstantsKey.MediaFileSeparatorChar);

        /// <summary>
        /// SetAVSDirectorySettings resolves this name in the directory of the executing assembly
        /// and hands the full path to the native settings, so the executable has to sit beside this
        /// assembly.
        /// </summary>
        private const string QtFastStartExeName = "qt-faststart.exe";
        /// <summary>
        /// Used to identify a client session. Required to identify media recording result from worker service call result event
        /// </summary>
        private readonly string _clientSessionId = string.Empty;
        /// <summary>
        /// Signals for any start recording or stop recording in progress
        /// </summary>
        private ManualResetEvent _startStopRecordingSynchro;

        /// <summary>
        /// Contains all log messages in Media Manager 
        /// </summary>
        private readonly StringBuilder _informationLog = new StringBuilder();
        /// <summary>
        /// Information of current or lastest media recorded.
        /// </summary>
        private string _currentRecordedMediaFileName = string.Empty;
        /// <summary>
        /// Information of current or lastest screen video file.
        /// </summary>
        private string _currentScreenVideoMediaFileName = string.Empty;
        /// <summary>
        /// Information of current or lastest screen video audio wav file (used only for TS)
        /// </summary>
        private string _currentAudioWavMediaFileName = string.Empty;
        /// <summary>
        /// Current media type recording or lastest recorded.
        /// </summary>
        private Prinera.Contracts.Metadata.MediaType _currentMediaType;
        /// <summary>
        /// Holds the current client interacting with this clientfacade class.
        /// </summary>
        private IMediaPlayerClient _mediaPlayerClient;
        /// <summary>
        /// Starts as Record. In this class it is only read and written through
        /// CurrentMediaClientMode; no recording path branches on it.
        /// </summary>
        private MediaClientMode _mediaClientMode = MediaClientMode.Record;
        /// <summary>
        /// Media Player Mode of Media Player Client.
        /// </summary>
        private MediaPlayerMode _mediaPlayerMode;
        /// <summary>
        /// Overlay created by DrawRectangle and hidden by RemoveRectangle. The reference is kept
        /// after removal.
        /// </summary>
        private RectangleGraphics _rectangleGraphics;
        /// <summary>
        /// Indicates whether current capture was stopped.
        /// </summary>
        private bool _stoppedRecording;
        /// <summary>
        /// Lock Object for Stop Flag
        /// </summary>
        private readonly object lockObject = new object();

        #endregion

        #region--constructor

        /// <summary>
        /// ClientFacade class constructor. Contains the logic required to perform any media recording capabilities.
        /// </summary>
        /// <param name="mediaPlayerClient">MediaPlayerClient, provides only media player object and its 
        /// necessary member properties required. Should be implemented by any user control</param>
        public ClientFacade(IMediaPlayerClient mediaPlayerClient)
        {
            // The three checks run in order and throw ClientException before any field is set, so
            // a failed construction assigns no session id and sets up no native webcam objects.
            if (mediaPlayerClient == null)
                throw new ClientException(ClientException.GetExceptionMessage(ClientExceptionMessageKey.MediaPlayerClientNotFound));
            if (mediaPlayerClient.MediaPlayer == null)
                throw new ClientException(ClientException.GetExceptionMessage(ClientExceptionMessageKey.MediaPlayerNotFound));
            if (mediaPlayerClient.PreviewPlayer == null)
                throw new ClientException(ClientException.GetExceptionMessage(ClientExceptionMessageKey.PreviewPlayerNotFound));

            // The session id is the construction time in ticks, written with the invariant
            // culture. It is a plain digit string such as 634900123456789012 whatever the UI
            // culture is.
            _clientSessionId = DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture);
            _mediaPlayerClient = mediaPlayerClient;
            // Created signalled, so the first StartRecording passes its WaitOne at once.
            // StopRecording resets it and HandleRecordingStopResult sets it again.
            _startStopRecordingSynchro = new ManualResetEvent(true);
            // Native webcam objects are set up here, once per instance, before any preview or
            // recording call can reach the webcam functions.
            PrineraAVSPInvoke.CL_InitWebcamObjects();
        }
        #endregion

        #region--Properties

        /// <summary>
        /// Get or set the media player object.
        /// </summary>
        public IMediaPlayerClient MediaPlayerClient
        {
            get { return _mediaPlayerClient; }
            set { _mediaPlayerClient = value; }
        }

        /// <summary>
        /// Get or set the Media Player Mode of the client.
        /// </summary>
        public MediaPlayerMode CurrentPlayerMode
        {
            get { return _mediaPlayerMode; }
            set { _mediaPlayerMode = value; }
        }

        /// <summary>
        /// Get or Set the Media type
        /// </summary>
        public Prinera.Contracts.Metadata.MediaType CurrentMediaType
        {
            get { return _currentMediaType; }
            set { _currentMediaType = value; }
        }

        /// <summary>
        /// Get or Set the Recorded Media File Name Returns
        /// Webcam\2012010521221234.flv
        /// Screen\2012010521221234.flv
        /// Voice\2012010521221234.wav
        /// WebcamScreen\1234567.flv SEPARATOR  Webcam\1234567.flv 
        /// </summary>
        public string CurrentRecordedMediaFileName
        {
            get { return _currentRecordedMediaFileName; }
            set { _currentRecordedMediaFileName = value; }
        }

        /// <summary>
        /// Get or Set the Screen Video Recorded Media File Name Returns
        /// Webcam\2012010521221234.flv
        /// Screen\2012010521221234.flv
        /// Voice\2012010521221234.wav
        /// WebcamScreen\1234567.flv SEPARATOR  Webcam\1234567.flv
        /// </summary>
        public string CurrentScreenVideoMediaFileName
        {
            get { return _currentScreenVideoMediaFileName; }
            set { _currentScreenVideoMediaFileName = value; }
        }

        /// <summary>
        /// Get or set media lient mode.
        /// </summary>
        public MediaClientMode CurrentMediaClientMode
        {
            get { return _mediaClientMode; }
            set { _mediaClientMode = value; }
        }

        /// <summary>
        /// Get only the current client session id irrespective of number of time media manager user control is initialized.
        /// </summary>
        public string ClientSessionID
        {
            get { return _clientSessionId; }
        }

        /// <summary>
        /// Get or Set value to identify whether to force 720p resolution when proxy settings are present / overridden by user
        /// </summary>
        public bool Force720pResolution
        {
            // Chooses between two values passed to CL_ScreenStartRecording for both screen media
            // types: -1 when true and -2 when false.
            get;
            set;
        }

        /// <summary>
        /// Get or Set Camera Output Resolution. Possible values are x320  yx180 x640  x480 x1280 x720
        /// </summary>
        public int CameraOutputResolution
        {
            // Passed unchanged to every native webcam preview and recording call.
            // ChangeCameraResolution restarts the preview so that a new value takes effect.
            get;
            set;
        }
        /// <summary>
        /// Sent to the native side as the log directory each time SetAVSDirectorySettings runs, so
        /// a change applies from the next enumeration, start, pause or resume.
        /// </summary>
        public string LogFileStoragePath { get; set; }
        public string MediaStoragePath { get; set; }

        /// <summary>
        /// Get or Set the thread synchronization signaler
        /// </summary>
        public ManualResetEvent StopRecordingSignaler
        {
            // Exposes the same event that StartRecording waits on. It stays unsignalled from the
            // Reset in StopRecording until HandleRecordingStopResult finishes, so a caller can
            // wait on it for a stop to complete.
            get
            {
                return _startStopRecordingSynchro;
            }
        }

        /// <summary>
        /// Gets to see if any exception occured in stop recording. Cleared when raise event is fired
        /// </summary>
        public Exception StopRecordingException { get; set; }

        /// <summary>
        /// Gets or Sets the Start Point for capturing selected screen
        /// </summary>
        public Point? StartPoint { get; set; }

        /// <summary>
        /// Gets or Sets the EndPoint for capturing selected screen
        /// </summary>
        public Point? EndPoint { get; set; }

        /// <summary>
        /// Get or set the value of video device.
        /// </summary>
        public int SelectedVideoDevice { get; set; }

        /// <summary>
        /// Get or set the value of audio device.
        /// </summary>
        public int SelectedAudioDevice { get; set; }

        /// <summary>
        /// Indicate whether current media recording was cancelled.
        /// </summary>
        public bool IsMediaRecordingCancelled { get; set; }

        /// <summary>
        /// Passed to CL_ScreenStartRecording as 1 when true and 0 when false, for both screen media
        /// types.
        /// </summary>
        public bool IsBaselineModeCapture { get; set; }


        /// <summary>
        /// SelectedScreen property to be set by the caller
        /// </summary>
        public int SelectedScreen { get; set; }

        /// <summary>
        /// Gets the search criteria used for preview mode
        /// </summary>
        public static string MediaFileSearchCriteria
        {
            // Read from localisation once, together with the other static constants; it is empty
            // if that lookup threw.
            get
            {
                return _mediaFileSearchCriteria;
            }
        }

        /// <summary>
        /// Gets filename separator
        /// </summary>
        public static string MediaFilenameSeparator
        {
            get
            {
                return _mediaFileSepChar;
            }
        }

        #endregion

        #region ClientFacade Event Definitions

        /// <summary>
        /// Information Message event. Connect to this event to receive log messages from Media Manager.
        /// </summary>
        public event OnInformationMessageEventHandler OnInformationMessage;
        /// <summary>
        /// Recording Completion event. Connect to this event to verify whether media recording was 
        /// successful or not. For failures You can also refer to event argument to get the details about it.
        /// </summary>
        public event RecordingCompletedEventHandler RecordingCompleted;
        /// <summary>
        /// Recording CountDown event. Connect to this event get the count down before recoding 
        /// event if you want to... ;)
        /// </summary>
        public event BeforeRecordingCountdownEventHandler BeforeRecordingCountdown;
        /// <summary>
        /// Recording CountDown event. Connect to this event to control start recording after-countdown
        /// thread locks :) 
        /// </summary>
        public event AfterRecordingCountdownEventHandler AfterRecordingCountdown;
        /// <summary>
        /// Recording Stopped event. Only when stop recording exception occurs then this event is raised.
        /// to get that exception message refer to InfoMsg.Message property.
        /// </summary>
        public event OnInformationMessageEventHandler RecordingStopped;

        #endregion

        #region--method

        /// <summary>
        /// Get the constant value.
        /// </summary>
        /// <param name="internalConstantKey">Constant key.</param>
        /// <returns>Returns the constant value.</returns>
        public static string GetConstantValue(InternalConstantsKey internalConstantKey)
        {
            string constantValue = string.Empty;
            // None skips the lookup entirely and gives an empty string.
            if (internalConstantKey == InternalConstantsKey.None)
            {
                return constantValue;
            }

            try
            {
                // The key is looked up by its enum name, so
                // InternalConstantsKey.MediaFileSeparatorChar asks LocalizationManager for
                // "MediaFileSeparatorChar". Any exception is swallowed, so callers, including the
                // static field initialisers, get an empty string instead of an exception.
                constantValue = LocalizationManager.GetValue(internalConstantKey.ToString());
            }
            catch
            {
            }
            return constantValue;
        }

        #region--public

        /// <summary>
        /// Command trigerred by media player client
        /// </summary>
        /// <param name="playerMode">Player Mode, can only be Record, Stop, Pause, Resume</param>
        public bool ExecuteMediaCommand(MediaPlayerMode playerMode)
        {
            // Every command records the mode first, because StopRecording and
            // HandleRecordingStopResult later branch on _mediaPlayerMode. Any mode other than the
            // four handled here, such as Preview, is stored and nothing else happens, and the
            // result is false.
            bool isCompleted = false;
            _mediaPlayerMode = playerMode;
            if (playerMode == MediaPlayerMode.Record)
            {
                // Record, Pause and Resume clear the cancel flag, so the IsRecordingCancelled
                // checks inside StartRecording only see a Stop that arrives after this call.
                SetCancelRecordingFlag(false);
                isCompleted = StartRecording();
            }
            else if (playerMode == MediaPlayerMode.Stop)
            {
                // Stop raises the cancel flag first, so a StartRecording still waiting out its
                // countdown (which pumps UI messages) sees it at its next IsRecordingCancelled
                // check and returns without starting native capture. The argument passed on is the
                // public IsMediaRecordingCancelled, which the caller sets, not this flag; when it
                // is true the stop deletes the new files instead of reporting them saved.
                SetCancelRecordingFlag(true);
                isCompleted = StopRecording(IsMediaRecordingCancelled);
            }
            else if (playerMode == MediaPlayerMode.Pause)
            {
                SetCancelRecordingFlag(false);
                isCompleted = PauseRecording();
            }
            else if (playerMode == MediaPlayerMode.Resume)
            {
                SetCancelRecordingFlag(false);
                isCompleted = ResumeRecording();
            }

            return isCompleted;
        }

        public bool CheckIfDevicesWereRemoved(IntPtr LParam, IntPtr WParam)
        {
            try
            {
                if (LParam == IntPtr.Zero)
                    return false;

                // WParam carries the device-change event code and LParam the broadcast structure.
                // Only completed removals of a device interface are read any further.
                if ((int)WParam != User32.DBT_DEVICEREMOVECOMPLETE)
                    return false;

                // Offset 4 skips the leading size field of DEV_BROADCAST_HDR and reads its device
                // type.
                int lparam = Marshal.ReadInt32(LParam, 4);
                if (lparam != User32.DBT_DEVTYP_DEVICEINTERFACE)
                    return false;

                User32.DEV_BROADCAST_DEVICEINTERFACE devInterface = (User32.DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(LParam, typeof(User32.DEV_BROADCAST_DEVICEINTERFACE));
                Log("CheckIfDevicesWereRemoved device name = " + devInterface.dbcc_name);

                User32.DEV_BROADCAST_HDR devBroadcastHeader = (User32.DEV_BROADCAST_HDR)Marshal.PtrToStructure(LParam, typeof(User32.DEV_BROADCAST_HDR));
                Log("CheckIfDevicesWereRemoved devBroadcastHeader is: dbch_DeviceType = " + devBroadcastHeader.dbcc_devicetype + ", dbch_Size = "
                    + devBroadcastHeader.dbcc_size + ", dbch_Reserved = " + devBroadcastHeader.dbcc_reserved);

                bool returnValue = false;
                return returnValue;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Append media manager log message.
        /// </summary>
        /// <param name="message">Log message.</param>
        public void Log(string message)
        {
            try
            {
                // Null or empty messages are dropped. Each entry is the local time in the current
                // culture, then the configured separator text, then the message and a line break.
                // Entries pile up in the buffer until Log() flushes them.
                if (!string.IsNullOrEmpty(message) && _informationLog != null)
                {
                    _informationLog.Append(DateTime.Now.ToString()).Append(_logFileFormat).AppendLine(message);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Log media manager infomation
        /// </summary>
        public void Log()
        {
            try
            {
                // The buffer goes to the logger before it is reset. If logging throws, the reset
                // is skipped and the entries stay for the next flush, and the error is shown in a
                // modal MessageBox.
                InformationMessageLogger.Log(_informationLog);
                StringHandler.ResetStringBuilder(_informationLog);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, exception.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Log media manager infomation
        /// </summary>
        public void Log(LogSession logSession)
        {
            // Unlike the other overloads this one has no try block, so exceptions from the logger
            // reach the caller.
            InformationMessageLogger.Log(logSession);
        }

        /// <summary>
        /// Gets the display media filename with extension name removed and media type separator character replaced with empty character. 
        /// </summary>
        /// <returns>File name.</returns>
        public string GetDisplayMediaFilename()
        {
            // Uses the media type and file name left by the last start or cleanup. After a failure
            // cleanup has cleared the name, the result is an empty string.
            return GetDisplayMediaFilename(CurrentMediaType, CurrentRecordedMediaFileName);
        }

        /// <summary>
        /// Gets the display media filename with extension name removed and media type separator character replaced with empty character. 
        /// </summary>
        /// <param name="mediaType">Type of media.</param>
        /// <param name="mediaFilename">Media filename.</param>
        /// <returns>File name.</returns>
        public string GetDisplayMediaFilename(Prinera.Contracts.Metadata.MediaType mediaType, string mediaFilename)
        {
            // Removes every occurrence of the type name followed by the separator, wherever it
            // appears; the match is case-sensitive, and the directory and extension are kept. With
            // separator "_" and type Webcam, "C:\m\Webcam_123.mp4" becomes "C:\m\123.mp4". Null or
            // empty input gives an empty string.
            string returnFileName = string.Empty;
            if (!string.IsNullOrEmpty(mediaFilename))
            {
                // 1 Voice-20121024141333765.wav
                returnFileName = mediaFilename.Replace(mediaType.ToString() + MediaFilenameSeparator, string.Empty);
            }
            return returnFileName;
        }

        /// <summary>
        /// Gets the media filename with media type separator character.
        /// </summary>
        /// <param name="mediaType">Type of media.</param>
        /// <param name="mediaFilename">Media filename.</param>
        /// <returns>File name.</returns>
        public string GetAbsoluteMediaFilename(Prinera.Contracts.Metadata.MediaType mediaType, string mediaFilename)
        {
            // 1 Voice-20121024141333765.wav
            string returnFileName = string.Empty;
            // Reverses GetDisplayMediaFilename by putting the prefix on the file-name part only.
            // With separator "_" and type Screen, "C:\m\123.mp4" becomes "C:\m\Screen_123.mp4",
            // and a bare "123.mp4" becomes "Screen_123.mp4".
            if (!string.IsNullOrEmpty(mediaFilename))
            {
                // GetDirectoryName gives an empty string for a bare name and null for a root path,
                // and both skip the Combine below.
                string directoryName = Path.GetDirectoryName(mediaFilename);
                returnFileName = mediaType.ToString() + MediaFilenameSeparator + Path.GetFileName(mediaFilename);
                if (!string.IsNullOrEmpty(directoryName))
                {
                    returnFileName = Path.Combine(directoryName, returnFileName);
                }
            }
            return returnFileName;
        }

        /// <summary>
        /// Get media type from the media filename
        /// </summary>
        /// <param name="mediaFilename">Media filename.</param>
        /// <returns>Returns media type of mediatype enumerator</returns>
        public Prinera.Contracts.Metadata.MediaType GetMediaType(string mediaFilename)
        {
            // The result is None for null or empty input and whenever parsing fails.
            Prinera.Contracts.Metadata.MediaType mediaType = Prinera.Contracts.Metadata.MediaType.None;
            if (!string.IsNullOrEmpty(mediaFilename))
            {
                // The first token before the separator is parsed case-insensitively. If it is not
                // a MediaType name, for example because a directory comes first, the result is
                // None.
                string[] splitStrings = mediaFilename.Split(new[] { MediaFilenameSeparator }, StringSplitOptions.RemoveEmptyEntries);

                try
                {
                    // With separator "_", "Webcam_123.mp4" yields the token "Webcam" and so
                    // MediaType.Webcam. A name made only of separators leaves no token, so
                    // splitStrings[0] throws and the result stays None. Enum.Parse also accepts a
                    // numeric token, which becomes that value even if no member has it.
                    mediaType = (Prinera.Contracts.Metadata.MediaType)Enum.Parse(typeof(Prinera.Contracts.Metadata.MediaType), splitStrings[0], true);
                }
                catch
                {
                }
            }
            return mediaType;
        }

        /// <summary>
        /// Start WebCam preview, but doesn't start recording
        /// </summary>
        public void StartWebCamPreview()
        {
            int errorCode;
            try
            {
                // The settings player's StartPreview runs before its PlayerHandle is read and
                // passed to the native preview, together with 0 as the second argument and the
                // current resolution and video device.
                _mediaPlayerClient.SettingsPreviewPlayer.StartPreview();
                errorCode = PrineraAVSPInvoke.CL_WebCamStartPreview(_mediaPlayerClient.SettingsPreviewPlayer.PlayerHandle, 0, CameraOutputResolution, SelectedVideoDevice);
                // The StartWebcam message is raised whatever the native result is. Only the
                // no-device and in-use codes switch the settings player to its no-webcam view; any
                // other nonzero code goes unreported.
                RaiseInformationMessageEvent(InformationMessageType.General, InformationMessage.GetMessage(InformationMessageKey.StartWebcam));
                if (errorCode != 0)
                {
                    if (errorCode == (int)ClientExceptionMessageKey.FailedToFindVideoInputDevices || errorCode == (int)ClientExceptionMessageKey.WebcamIsUsedByOtherApplication)
                    {
                        _mediaPlayerClient.SettingsPreviewPlayer.NoWebCamPreview();
                    }
                }
            }
            catch (DllNotFoundException x)
            {
                errorCode = 1;
                RaiseInformationMessageEvent(InformationMessageType.Log, x.Message);
                // A missing native DLL and any other exception both end as log and error events;
                // neither leaves this method.
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.WebcamStartFailed), x);
            }
            catch (Exception exception)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, "StartWebCamPreview failed.", exception);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.WebcamStartFailed), exception);
            }
        }


        /// <summary>
        /// Get media(Screen and WebcamScreen) dimensions and display it in mediainformation control in mediaplayer screen
        /// </summary>
        public void GetMediaDimensions(string filePath, ref uint width, ref uint height)
        {
            // Width and height are passed by reference for the native side to fill. There is no
            // catch here, so a missing DLL or a native failure reaches the caller as an exception.
            PrineraAVSPInvoke.CL_MediaGetDimensions(filePath, ref width, ref height);
        }

        /// <summary>
        /// Get thumbnailList to maintain in media for video player
        /// </summary>
        public void GetMediaGenerateThumbNailSeries(string filePath, uint width, uint height, int numberofThumbnails)
        {
            // Also unguarded. The native side handles the thumbnails itself; nothing comes back to
            // the caller.
            PrineraAVSPInvoke.CL_MediaGenerateThumbNailSeries(filePath, width, height, numberofThumbnails);
        }




        /// <summary>
        /// Stop WebCam preview
        /// </summary>
        public void StopWebCamPreview()
        {
            try
            {
                // The native preview stops before the settings player. A nonzero code only adds a
                // warning, so the player is stopped either way, but if the native call throws, the
                // player's StopPreview is skipped.
                int errorCode = PrineraAVSPInvoke.CL_WebCamStopPreview(SelectedVideoDevice);
                RaiseInformationMessageEvent(InformationMessageType.General, InformationMessage.GetMessage(InformationMessageKey.StopWebcam));
                if (errorCode != 0)
                {
                    RaiseInformationMessageEvent(InformationMessageType.Log, "StopWebCamPreview failed.", null);
                    RaiseInformationMessageEvent(InformationMessageType.Warning, InformationMessage.GetMessage(InformationMessageKey.WebcamStopFailed), null);
                }
                _mediaPlayerClient.SettingsPreviewPlayer.StopPreview();
            }
            catch (DllNotFoundException x)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, x.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.WebcamStopFailed), x);
            }
            catch (Exception exception)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, "StopWebCamPreview failed.", exception);
                RaiseInformationMessageEvent(InformationMessageType.Warning, InformationMessage.GetMessage(InformationMessageKey.WebcamStopFailed), exception);
            }
        }


        /// <summary>
        /// To toggle web camera preview in media player screen(in case of mediatype Webcam)
        /// </summary>
        /// <param name="isVisible"></param>
        public void ToggleWebCamPreview(bool isVisible)
        {
            // Forwards to the settings preview player, not to PreviewPlayer.
            _mediaPlayerClient.SettingsPreviewPlayer.ToggleWebCamPreview(isVisible);
        }


        /// <summary>
        /// To Change the Camera Resoltion
        /// </summary>
        public void ChangeCameraResolution()
        {
            int errorCode;
            try
            {
                // Restarts the native preview so that a changed CameraOutputResolution applies;
                // set the property before calling. When the stop returns nonzero, the restart is
                // skipped and the stop code goes through the check below. A stop reporting no
                // device or device in use therefore also shows the no-webcam view.
                errorCode = PrineraAVSPInvoke.CL_WebCamStopPreview(SelectedVideoDevice);
                if (errorCode == 0)
                {
                    errorCode = PrineraAVSPInvoke.CL_WebCamStartPreview(_mediaPlayerClient.SettingsPreviewPlayer.PlayerHandle, 0, CameraOutputResolution, SelectedVideoDevice);
                    RaiseInformationMessageEvent(InformationMessageType.General, InformationMessage.GetMessage(InformationMessageKey.StartWebcam));
                }
                if (errorCode != 0)
                {
                    if (errorCode == (int)ClientExceptionMessageKey.FailedToFindVideoInputDevices || errorCode == (int)ClientExceptionMessageKey.WebcamIsUsedByOtherApplication)
                    {
                        _mediaPlayerClient.SettingsPreviewPlayer.NoWebCamPreview();
                    }
                }
            }
            catch (DllNotFoundException x)
            {
                errorCode = 1;
                RaiseInformationMessageEvent(InformationMessageType.Log, x.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.WebcamStartFailed), x);
            }
            catch (Exception exception)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, "StartWebCamPreview failed.", exception);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.WebcamStartFailed), exception);
            }
        }

        /// <summary>
        /// Check the status of the selected device, whether it is being used by other application didn't proceed as expected i.e occurs in the machines where we can't connect the device while deploying C++ ,because device is vitual and has no physical existance
        /// </summary>
        /// <returns></returns>
        public int CheckDeviceStatusForWebCam()
        {
            int errorCode = (int)ClientExceptionMessageKey.None;
            try
            {
                // Probes the device by starting a native preview on PreviewPlayer's window and
                // stopping it straight away. The stop result is ignored; the start code is both
                // reported and returned, so 0 means the camera opened and 1 means the native DLL
                // was missing.
                errorCode = PrineraAVSPInvoke.CL_WebCamStartPreview(_mediaPlayerClient.PreviewPlayer.PlayerHandle, 0, CameraOutputResolution, SelectedVideoDevice);
                PrineraAVSPInvoke.CL_WebCamStopPreview(SelectedVideoDevice);
                if (errorCode != 0)
                {
                    // Each known code maps to its own message and severity: no device and no
                    // display window are errors, in use and slow or busy are warnings, and any
                    // other code gives a generic unexpected-error event.
                    if ((int)ClientExceptionMessageKey.FailedToFindVideoInputDevices == errorCode)
                    {
                        RaiseInformationMessageEvent(InformationMessageType.Error, ClientException.GetExceptionMessage(ClientExceptionMessageKey.FailedToFindVideoInputDevices));
                    }
                    else if ((int)ClientExceptionMessageKey.WebcamIsUsedByOtherApplication == errorCode)
                    {
                        RaiseInformationMessageEvent(InformationMessageType.Warning, ClientException.GetExceptionMessage(ClientExceptionMessageKey.WebcamIsUsedByOtherApplication));
                    }
                    else if ((int)ClientExceptionMessageKey.WebcamDeviceSlowOrBusy == errorCode)
                    {
                        RaiseInformationMessageEvent(InformationMessageType.Warning, ClientException.GetExceptionMessage(ClientExceptionMessageKey.WebcamDeviceSlowOrBusy));
                    }
                    else if ((int)ClientExceptionMessageKey.NullDisplayWindow == errorCode)
                    {
                        RaiseInformationMessageEvent(InformationMessageType.Error, ClientException.GetExceptionMessage(ClientExceptionMessageKey.NullDisplayWindow));
                    }
                    else
                    {
                        RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.UnexpectedError));
                    }
                }
            }
            catch (DllNotFoundException x)
            {
                errorCode = 1;
                RaiseInformationMessageEvent(InformationMessageType.Log, x.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.StartRecordingFail), x);
            }
            catch (Exception ex)
            {
                // An unexpected exception runs the shared stop path with StopRecordingException
                // set. StopRecording only acts when the mode is Stop or Preview. The exception is
                // raised through RecordingStopped, and cleared, only when a later
                // HandleRecordingStopResult runs.
                StopPreviewPlayer();
                StopRecordingException = ex;
                StopRecording(false);
                RaiseInformationMessageEvent(InformationMessageType.Log, ex.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.StartRecordingFail), ex);
            }
            return errorCode;
        }



        #region GetStatusOfRecording
        public void GetRecordingStatusStart()
        {

            try
            {
                // The native side calls this delegate with a pointer to a 32-bit value. The value
                // is read and forwarded as text in a MediaStartRecordingProgressCallback message;
                // for example, 42 becomes "42".
                PrineraAVSPInvoke.CL_Callback m_progressCallback = new PrineraAVSPInvoke.CL_Callback(val =>
                {
                    string progress = Convert.ToString(Marshal.ReadInt32(val));
                    RaiseInformationMessageEvent(InformationMessageType.MediaStartRecordingProgressCallback, progress);
                    return 0;
                });

                // Registered through the same CL_SetCallback entry that the voice-over, trim and
                // volume paths in this class also use.
                PrineraAVSPInvoke.CL_SetCallback(m_progressCallback);

                PrineraAVSPInvoke.CL_ScreenGetScreenStartStatusStart();
                RaiseInformationMessageEvent(InformationMessageType.Log, "Checking if recording has started call - Successfull");
                // KeepAlive placed after the status call keeps the delegate from being collected
                // while that call runs. Nothing in this method holds the delegate afterwards.
                GC.KeepAlive(m_progressCallback);
            }
            catch (Exception exception)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, "Checking if recording has started from AVS - Failed.", exception);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.UnexpectedError), exception);
            }


        }

        public void GetRecordingStatusStop()
        {
            try
            {
                // Ends the start-status checking begun by GetRecordingStatusStart; failures become
                // log and error events.
                PrineraAVSPInvoke.CL_ScreenGetScreenStartStatusStop();
                RaiseInformationMessageEvent(InformationMessageType.Log, "Checking if recording status check has stopped call - Successfull");
            }
            catch (Exception exception)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, "Checking if recording status check has stopped from AVS - Failed.", exception);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.UnexpectedError), exception);
            }
        }
        #endregion

        /// <summary>
        /// Get the duration of the recorded media.
        /// </summary>
        /// <returns>Returns recorded media duration.</returns>
        public double GetRecordedMediaDuration()
        {
            double duration = 0.0;
            try
            {
                
                // Reads the file named by the last start, so it is meaningful after StartRecording
                // and before a failure cleanup clears the name. The value is rounded down, so 12.8
                // becomes 12; if the native call throws, 0.0 is returned along with events.
                duration = Math.Floor(PrineraAVSPInvoke.CL_MediaGetDuration(_currentRecordedMediaFileName));
                RaiseInformationMessageEvent(InformationMessageType.Log, "Getting Media duration call successfull");
            }
            catch (Exception exception)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, "Unable to get media duration from AVS.", exception);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.UnexpectedError), exception);
            }
            return duration;
        }

        /// <summary>
        /// Get the duration of the  media file.
        /// </summary>
        /// <returns>Returns media duration.</returns>
        public double GetMediaDuration(string fileName, bool isChop)
        {
            double duration = 0.0;
            try
            {
                // With isChop the fraction is kept, so 12.8 stays 12.8; otherwise it is rounded
                // down to 12, as in GetRecordedMediaDuration.
                if (isChop)
                {
                    duration = PrineraAVSPInvoke.CL_MediaGetDuration(fileName);
                }
                else
                {
                    duration = Math.Floor(PrineraAVSPInvoke.CL_MediaGetDuration(fileName));
                }
                RaiseInformationMessageEvent(InformationMessageType.Log, "Getting Media duration call successfull");
            }
            catch (Exception exception)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, "Unable to get media duration from AVS.", exception);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.UnexpectedError), exception);
            }
            return duration;
        }

        /// <summary>
        /// Enumerate audio device. Unexpected device names are filtered.
        /// </summary>
        /// <returns>Returns list of enumurate audio device.</returns>
        public List<KeyValuePair<int, string>> EnumerateAudioDevices()
        {
            List<KeyValuePair<int, string>> audioDevices = new List<KeyValuePair<int, string>>();

            IntPtr[] unManagedMemory = null;
            int errorCode = 0;
            try
            {
                // Native settings are pushed first so that the enumeration sees the current log
                // and media directories.
                SetAVSDirectorySettings();

                PrineraAVSPInvoke.ChooseAudioDeviceParam deviceParam = new PrineraAVSPInvoke.ChooseAudioDeviceParam { Selected = 0XFFFFFFFE }; // -2

                // 1024 name buffers of 512 bytes each are handed to the native enumeration. The
                // finally block frees every one of them, also after an exception.
                unManagedMemory = new IntPtr[1024];

                for (int x = 0; x < 1024; x++)
                {
                    unManagedMemory[x] = Marshal.AllocHGlobal(512);
                    // Each buffer starts as an empty name before the array is attached, so no
                    // slot holds uninitialised memory when the native side reads it.
                    Marshal.WriteByte(unManagedMemory[x], 0);
                }

                deviceParam.DeviceNamePtrArray = unManagedMemory;
                errorCode = PrineraAVSPInvoke.CC_EnumerateAudioDevices(ref deviceParam);
                RaiseInformationMessageEvent(InformationMessageType.Log, string.Format("No.of audio devices found:" + deviceParam.Count));
                // A failed enumeration is only logged. The list is still built from whatever names
                // the parameter holds.
                if ((errorCode != 0) && ((int)ClientExceptionMessageKey.FailedToEnumerateAudioDevice == errorCode))
                {
                    RaiseInformationMessageEvent(InformationMessageType.Log, "No Audio device found!!" + errorCode);
                    // No Audio device found
                }

                // Real devices are numbered from 1 in the order returned; empty names are skipped
                // without using up a number. Native names "A", "" and "B" give (1, A) and (2, B).
                int index = 1; // 0 is the default
                foreach (string audioDeviceName in deviceParam.Strings)
                {
                    if (!string.IsNullOrEmpty(audioDeviceName))
                    {
                        audioDevices.Add(new KeyValuePair<int, string>(index, audioDeviceName));
                        index++;
                    }
                }
                // The "Default Device" entry at index 0 is added only when at least one real
                // device exists, so an empty result stays empty. MuteAudio and the start calls
                // subtract one from SelectedAudioDevice, turning 0 into -1 and 2 into 1.
                if (audioDevices.Count > 0)
                {
                    audioDevices.Insert(0, new KeyValuePair<int, string>(0, "Default Device"));
                }
            }
            catch (DllNotFoundException ex)
            {
                errorCode = 1;
                RaiseInformationMessageEvent(InformationMessageType.Log, ex.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.DllNotFound), ex);
            }
            catch (Exception exception)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, "EnumerateAudioDevices failed.", exception);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.AudioDeviceInitializationFailed), exception);
            }
            finally
            {
                if (unManagedMemory != null)
                {
                    // FreeHGlobal ignores IntPtr.Zero, so slots left unfilled because allocation
                    // failed part way through the loop can be passed without error.
                    foreach (IntPtr intPtr in unManagedMemory)
                    {
                        Marshal.FreeHGlobal(intPtr);
                    }
                }
            }

            return audioDevices;
        }

        /// <summary>
        /// Enumerate video device.
        /// </summary>
        public List<KeyValuePair<int, string>> EnumerateVideoDevices()
        {
            List<KeyValuePair<int, string>> videoDevices = new List<KeyValuePair<int, string>>();
            IntPtr[] unManagedMemory = null;
            try
            {
                // Same settings push and buffer handling as EnumerateAudioDevices.
                SetAVSDirectorySettings();
                int errorCode = 0;
                PrineraAVSPInvoke.ChooseVideoDeviceParam deviceParam = new PrineraAVSPInvoke.ChooseVideoDeviceParam { Selected = 0XFFFFFFFE }; // -2

                unManagedMemory = new IntPtr[1024];

                for (int x = 0; x < 1024; x++)
                {
                    unManagedMemory[x] = Marshal.AllocHGlobal(512);
                    Marshal.WriteByte(unManagedMemory[x], 0);
                }

                deviceParam.DeviceNamePtrArray = unManagedMemory;
                errorCode = PrineraAVSPInvoke.CC_EnumerateVideoDevices(ref deviceParam);
                RaiseInformationMessageEvent(InformationMessageType.Log, string.Format("No.of video devices found:" + deviceParam.Count));
                if ((errorCode != 0) && ((int)ClientExceptionMessageKey.FailedToFindVideoInputDevices == errorCode))
                {
                    RaiseInformationMessageEvent(InformationMessageType.Log, "No Video device found!!" + errorCode);
                    // No Video device found
                }

                // Video names are numbered from 0 with no default entry, so a list position is
                // used directly as SelectedVideoDevice in the native webcam calls. Names "Cam1",
                // "" and "Cam2" give (0, Cam1) and (1, Cam2).
                int index = 0;
                foreach (string videoDeviceName in deviceParam.Strings)
                {
                    if (!string.IsNullOrEmpty(videoDeviceName))
                    {
                        videoDevices.Add(new KeyValuePair<int, string>(index, videoDeviceName));
                        index++;
                    }
                }
            }
            catch (DllNotFoundException ex)
            {
                int errorCode = 1;
                RaiseInformationMessageEvent(InformationMessageType.Log, ex.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.DllNotFound), ex);
            }
            catch (Exception exception)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, "EnumerateVideoDevices failed.", exception);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.VideoDeviceInitializationFailed), exception);
            }
            finally
            {
                if (unManagedMemory != null)
                {
                    foreach (IntPtr intPtr in unManagedMemory)
                    {
                        Marshal.FreeHGlobal(intPtr);
                    }
                }
            }
            return videoDevices;
        }

        /// <summary>
        /// Mute all audio device while starting and stopping recording.
        /// </summary>
        /// <param name="mute">Indicates whether to mute.</param>
        public void MuteAudio(bool mute)
        {
            // The device index is shifted down by one to undo the Default Device slot added by
            // EnumerateAudioDevices. There is no catch, so a native failure reaches the caller.
            PrineraAVSPInvoke.CL_Mute(mute ? 1 : 0, SelectedAudioDevice - 1);
        }

        /// <summary>
        /// Select screen display 
        /// </summary>
        public void DrawRectangle()
        {
            // Needs both points. Each call builds a new overlay for the selected screen and
            // replaces the field without uninitialising an earlier overlay, so RemoveRectangle
            // should run before drawing again.
            if (StartPoint.HasValue && EndPoint.HasValue)
            {
                _rectangleGraphics = new RectangleGraphics();
                _rectangleGraphics.SelectedScreenIndex = SelectedScreen;
                _rectangleGraphics.StartPoint = new System.Drawing.Point(StartPoint.Value.X, StartPoint.Value.Y);
                _rectangleGraphics.EndPoint = new System.Drawing.Point(EndPoint.Value.X, EndPoint.Value.Y);
                _rectangleGraphics.Initialize();
            }
        }

        /// <summary>
        /// Erases rectangle display in screen.
        /// </summary>
        public void RemoveRectangle()
        {
            // Acts only while both points are still set, so clearing StartPoint or EndPoint first
            // turns this into a no-op and leaves the overlay shown. The field is not cleared, so a
            // repeated call runs UnInitialize on the same overlay again.
            if (StartPoint.HasValue && EndPoint.HasValue)
            {
                if (_rectangleGraphics != null)
                {
                    _rectangleGraphics.UnInitialize();
                }
            }
        }

        public void ReleaseAVSLogFileHandle()
        {
            // Forwards to the native release of file handles. There is no catch, so any exception
            // reaches the caller.
            PrineraAVSPInvoke.CL_ReleaseFileHandles();
        }
        #endregion--public

        #region--private
        /// <summary>
        /// Start media recording.
        /// </summary>
        /// <returns>Returns true if start recording successfully to go the mediaplayer screen otherwise false.</returns>
        private bool StartRecording()
        {
            
            // The steps run in this order: wait for a running stop, push settings, let
            // BeforeRecordingCountdown cancel, pick the output name, run the player countdown,
            // check the cancel flag, start the native recorder for the media type, and turn its
            // code into events. The result is true when recording started or only the microphone
            // code came back, and false on cancel, failure or exception.
            int errorCode = 0;
            bool isCompleted = false;
            try
           {
                // The result of WaitOne is ignored, so after 5000 ms the start goes ahead even if
                // the previous stop has not signalled yet.
                _startStopRecordingSynchro.WaitOne(5000);
                // The same CancelEventArgs instance goes to every BeforeRecordingCountdown
                // handler. If any handler sets Cancel, the method returns false having only pushed
                // settings and unmuted.
                CancelEventArgs e = new CancelEventArgs(false);
                SetAVSDirectorySettings();
                if (BeforeRecordingCountdown != null)
                {
                    BeforeRecordingCountdown(this, e);
                }
                // Unmuting happens before the cancel check, so it also runs when a handler
                // cancels.
                MuteAudio(false);
                if (!e.Cancel)
                {
                    RaiseInformationMessageEvent(InformationMessageType.General, InformationMessage.GetMessage(InformationMessageKey.StartRecording));
                    // The media type is copied once, so the countdown, the native start and the
                    // cleanup in this call all use one value, even if CurrentMediaType changes
                    // while UI messages are pumped below.
                    var mediaType = _currentMediaType;
                    // The output name is fixed before the countdown. Stop, duration, cleanup and
                    // cancel deletion all read this field later.
                    _currentRecordedMediaFileName = _mediaPlayerClient.GetMediaOutputFilename(mediaType);
                    _currentScreenVideoMediaFileName = string.Empty; // reset media filename..
                    RaiseInformationMessageEvent(InformationMessageType.Log, string.Format(InformationMessage.GetMessage(InformationMessageKey.CurrentMediaInformation), CurrentMediaType.ToString(), CurrentRecordedMediaFileName));
                    // Media Player Countdown
                    _mediaPlayerClient.MediaPlayer.Record(mediaType, _mediaPlayerClient.MediaPlayer.CountDownTime);
                    // Used to invoke and wait for the countdown thread to complete..
                    if (mediaType != Prinera.Contracts.Metadata.MediaType.Webcam && AfterRecordingCountdown != null)
                    {
                        // For Webcam this raise is skipped here and happens in the webcam case
                        // below, after that case's own countdown wait.
                        AfterRecordingCountdown(this, new EventArgs());
                    }

                    // StopPreviewPlayer..only stops preview only after the count down is finished.
                    StopPreviewPlayer();
                    // Check once again if recording was cancelled after after 3 second countdown loop finishes.
                    if (IsRecordingCancelled())
                    {
                        
                        // Cancelled during the countdown: the preview has been stopped and no
                        // native recorder has started, so returning false needs no further
                        // cleanup.
                        return false;
                    }

                    int frameRate = 1; // Default framerate set, but can be overridden by product..

                    switch (mediaType)
                    {
                        case Prinera.Contracts.Metadata.MediaType.Audio:
                            // Audio records from the selected input straight into the output file,
                            // with the device index shifted down by one as in MuteAudio.
                            errorCode = PrineraAVSPInvoke.CL_VoiceStartRecording(_currentRecordedMediaFileName, SelectedAudioDevice - 1, false, null);
                            break;

                        case Prinera.Contracts.Metadata.MediaType.Webcam:
                            // For Webcam the preview player and a native preview on its window
                            // start first, so the camera is live while the countdown runs.
                            _mediaPlayerClient.PreviewPlayer.StartPreview();
                            errorCode = PrineraAVSPInvoke.CL_WebCamStartPreview(_mediaPlayerClient.PreviewPlayer.PlayerHandle, 0, CameraOutputResolution, SelectedVideoDevice);

                            // Wait for countdown to complete during webcam recording, because webcam device start recording dint wait for the countdown thread to finish..
                            while (_mediaPlayerClient.MediaPlayer.CurrentCountDownTime > 0)
                            {
                                // DoEvents keeps the UI running on this thread during the wait,
                                // which lets a Stop command set the cancel flag checked below.
                                // Each pass sleeps 100 ms.
                                Application.DoEvents();
                                Thread.Sleep(100);
                            }

                            // Recording countdown completed!..
                            if (AfterRecordingCountdown != null)
                            {
                                AfterRecordingCountdown(this, new EventArgs());
                            }

                            // Only when not cancelled is the native preview stopped and recording
                            // started on the same window, with the selected video device and the
                            // shifted audio device. After a cancel here, errorCode still holds the
                            // preview start result.
                            if (!IsRecordingCancelled())
                            {
                                PrineraAVSPInvoke.CL_WebCamStopPreview(SelectedVideoDevice);
                                errorCode = PrineraAVSPInvoke.CL_WebCamStartRecording(_mediaPlayerClient.PreviewPlayer.PlayerHandle, _currentRecordedMediaFileName, 0, CameraOutputResolution, SelectedVideoDevice, SelectedAudioDevice - 1, false, 0, 1, null);
                            }
                            break;

                        case Prinera.Contracts.Metadata.MediaType.Screen:
                            // The rectangle is built even when no region is set, but in that case
                            // null is passed below instead of the zeroed rectangle.
                            PrineraAVSPInvoke.LPRECT displayRectangle = FillRectangle();
                            RaiseInformationMessageEvent(InformationMessageType.Log, "CL_ScreenStartRecording Screen: frameRate = " + frameRate);

                            // Null means no separate audio file; only a Remote Desktop session
                            // gets one.
                            _currentAudioWavMediaFileName = null;

                            // SystemInformation.TerminalServerSession is true in a Remote Desktop
                            // session. There the audio goes to a .wav beside the video, so
                            // "C:\m\Screen_1.mp4" gives "C:\m\Screen_1.wav". StopRecording later
                            // merges it back into the video through MediaVoiceOverProcessStart.
                            if (SystemInformation.TerminalServerSession)
                            {
                                _currentAudioWavMediaFileName = Path.GetDirectoryName(_currentRecordedMediaFileName)
                                    + Path.DirectorySeparatorChar
                                    + Path.GetFileNameWithoutExtension(_currentRecordedMediaFileName)
                                    + ".wav";
                            }


                            // With both points set, only the selected region of SelectedScreen is
                            // captured; otherwise the whole screen is. Screen passes IntPtr.Zero
                            // as the window and -1 where ScreenWebcam passes SelectedVideoDevice.
                            if (StartPoint.HasValue && EndPoint.HasValue)
                            {
                                errorCode = PrineraAVSPInvoke.CL_ScreenStartRecording(System.IntPtr.Zero, _currentRecordedMediaFileName, false, IsBaselineModeCapture ? 1 : 0, _currentAudioWavMediaFileName, SelectedScreen, displayRectangle, -1, SelectedAudioDevice - 1, Force720pResolution ? -1 : -2, 1, false, null);
                            }
                            else
                            {
                                errorCode = PrineraAVSPInvoke.CL_ScreenStartRecording(System.IntPtr.Zero, _currentRecordedMediaFileName, false, IsBaselineModeCapture ? 1 : 0, _currentAudioWavMediaFileName, SelectedScreen, null, -1, SelectedAudioDevice - 1, Force720pResolution ? -1 : -2, 1, false, null);
                            }

                            // frameRate is 1 at this point, so every Screen start also begins the
                            // native start-status progress callback.
                            if (frameRate == 1)
                            {
                                GetRecordingStatusStart();
                            }

                            break;
                        case Prinera.Contracts.Metadata.MediaType.ScreenWebcam:

                            RaiseInformationMessageEvent(InformationMessageType.Log, "CL_ScreenStartRecording ScreenWebcam: frameRate = " + frameRate);


                            _currentAudioWavMediaFileName = null;

                            if (SystemInformation.TerminalServerSession)
                            {
                                _currentAudioWavMediaFileName = Path.GetDirectoryName(_currentRecordedMediaFileName)
                                    + Path.DirectorySeparatorChar
                                    + Path.GetFileNameWithoutExtension(_currentRecordedMediaFileName)
                                    + ".wav";
                            }

                            // ScreenWebcam starts the preview player at its location on the
                            // selected screen, then passes that player's window handle and
                            // SelectedVideoDevice to the native screen recorder, which Screen does
                            // not.
                            _mediaPlayerClient.PreviewPlayer.StartPreview(_mediaPlayerClient.PreviewPlayer.PlayerLocation, SelectedScreen);
                            // The StartWebcam success message is raised before the native start
                            // result is known.
                            RaiseInformationMessageEvent(InformationMessageType.Success, InformationMessage.GetMessage(InformationMessageKey.StartWebcam));
                            PrineraAVSPInvoke.LPRECT displayRectangleScreenWebCam = FillRectangle();
                            if (StartPoint.HasValue && EndPoint.HasValue)
                            {
                                errorCode = PrineraAVSPInvoke.CL_ScreenStartRecording(_mediaPlayerClient.PreviewPlayer.PlayerHandle, _currentRecordedMediaFileName, false, IsBaselineModeCapture ? 1 : 0, _currentAudioWavMediaFileName, SelectedScreen, displayRectangleScreenWebCam, SelectedVideoDevice, SelectedAudioDevice - 1, Force720pResolution ? -1 : -2, 1, false, null);
                            }
                            else
                            {
                                errorCode = PrineraAVSPInvoke.CL_ScreenStartRecording(_mediaPlayerClient.PreviewPlayer.PlayerHandle, _currentRecordedMediaFileName, false, IsBaselineModeCapture ? 1 : 0, _currentAudioWavMediaFileName, SelectedScreen, null, SelectedVideoDevice, SelectedAudioDevice - 1, Force720pResolution ? -1 : -2, 1, false, null);
                            }

                            if (frameRate == 1)
                            {
                                GetRecordingStatusStart();
                            }

                            break;
                    }
                    // Error handling is shared by all media types; 0 means success.
                    if (errorCode != 0)
                    {
                        // A microphone-off code still counts as started: only a warning is raised
                        // and the result is true.
                        if ((int)ClientExceptionMessageKey.MicTurnedOffOrNoMicrophoneDetected == errorCode)
                        {
                            RaiseInformationMessageEvent(InformationMessageType.Warning, ClientException.GetExceptionMessage(ClientExceptionMessageKey.MicTurnedOffOrNoMicrophoneDetected));
                            isCompleted = true;
                           
                        }
                        else
                        {
                            var exceptionMessageKey = ClientExceptionMessageKey.None;
                            try
                            {
                                // Any other code leads to an error event, a preview stop, and the
                                // shared stop path with StopRecordingException set.
                                RaiseInformationMessageEvent(InformationMessageType.Log, "Occured in StartRecording when ClientExceptionMessageKey is not None: " + InformationMessage.GetMessage(InformationMessageKey.StartRecordingFail));
                                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.StartRecordingFail));
                                StopPreviewPlayer();
                                StopRecordingException = new Exception(InformationMessage.GetMessage(InformationMessageKey.StartRecordingFail));
                                // _mediaPlayerMode is still Record here, so StopRecording(false)
                                // matches neither Stop nor Preview and only raises its
                                // StopRecording message. StopRecordingException stays set until a
                                // later Stop reaches HandleRecordingStopResult, which raises
                                // RecordingStopped and clears it.
                                StopRecording(false); // On Exception isCancelRecording should always be false..becuase mediafiles are purposefully deleted on preview cancel isCancelRecording==true
                                try
                                {
                                    // A partial output file is deleted. The name is cleared in
                                    // finally whether or not the delete works, so later name-based
                                    // calls see an empty string; if the file does not exist, the
                                    // name is kept.
                                    if (File.Exists(_currentRecordedMediaFileName))
                                    {
                                        try
                                        {
                                            File.Delete(_currentRecordedMediaFileName);
                                            RaiseInformationMessageEvent(InformationMessageType.Log, "Occured in StartRecording: " + string.Format(InformationMessage.GetMessage(InformationMessageKey.DeleteMediaSuccess), _currentRecordedMediaFileName ));
                                        }
                                        catch
                                        {
                                            _currentRecordedMediaFileName = string.Empty;
                                        }
                                        finally
                                        {
                                            _currentRecordedMediaFileName = string.Empty;
                                        }
                                    }

                                    // Codes that are members of ClientExceptionMessageKey add a
                                    // specific error event after the cleanup; other codes only get
                                    // the generic failure message.
                                    if (Enum.IsDefined(typeof(Utilities.General.ClientExceptionMessageKey), errorCode))
                                    {
                                        exceptionMessageKey = (ClientExceptionMessageKey)errorCode;
                                    }
                                }
                                catch
                                {
                                    RaiseInformationMessageEvent(InformationMessageType.Log, "Occured while deleting media file in StartRecording: " + ClientException.GetExceptionMessage(ClientExceptionMessageKey.DeleteRecordedMediaFileFailed));
                                }
                            }
                            catch (Exception exception)
                            {
                                RaiseInformationMessageEvent(InformationMessageType.Log, "Occured in StopPreviewPlayer of StartRecording", exception);
                            }

                            if (exceptionMessageKey != ClientExceptionMessageKey.None)
                            {
                                RaiseInformationMessageEvent(InformationMessageType.Error, ClientException.GetExceptionMessage(exceptionMessageKey));
                            }
                        }
                    }
                    else
                    {
                        RaiseInformationMessageEvent(InformationMessageType.Success, InformationMessage.GetMessage(InformationMessageKey.StartRecordingSuccess));
                        isCompleted = true;
                    }
                }

                

                // Normal return. The catch blocks below fall through to the final return of false.
                return isCompleted;
            }
            catch (DllNotFoundException ex)
            {
                // A missing native DLL returns false with no stop and no file cleanup.
                errorCode = 1;
                RaiseInformationMessageEvent(InformationMessageType.Log, ex.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.DllNotFound), ex);
            }
            catch (Exception exception)
            {
                // Other exceptions get the same preview stop and stop path as a failing code, but
                // the output file is not deleted.
                StopPreviewPlayer();
                StopRecordingException = exception;
                StopRecording(false); // On Exception isCancelRecording should always be false..becuase mediafiles are purposefully deleted on preview cancel isCancelRecording==true
                RaiseInformationMessageEvent(InformationMessageType.Log, "Occured in StartRecording", exception);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.StartRecordingFail), exception);
            }

            return isCompleted;
        }

        /// <summary>
        /// Invoke Voice Over process.
        /// </summary>
        /// <param name="videoFilePath">Screen or Webcam-Screen recorded file.</param>
        /// <param name="audioFilePath">Audio file to merge into the video.</param>
        public void MediaVoiceOverProcessStart(string videoFilePath, string audioFilePath)
        {
            // Merges audioFilePath into videoFilePath and blocks the calling thread until the
            // merge ends. On success the video file is replaced in place and the .wav is deleted.
            bool voiceOverInProgress = true;
            int errorCode = 0;
            try
            {
                // An empty output path and 0 are passed. The merged file is then looked for as
                // "<name>_out.mp4" beside the video, as the replace below shows.
                errorCode = PrineraAVSPInvoke.CL_MediaProcessVoiceOverStart(videoFilePath, audioFilePath, string.Empty, 0);
                if (errorCode != 0)
                {
                    RaiseInformationMessageEvent(InformationMessageType.Log, "Media voice-over start failed");
                    // A nonzero start code is only logged and clears the flag, so the wait at the
                    // end returns at once.
                    voiceOverInProgress = false;
                }
                else
                {
                    RaiseInformationMessageEvent(InformationMessageType.Log, "Media voice-over started.");
                    // The callback registration and the percentage call run on a thread-pool
                    // thread while the calling thread waits below.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object obj)
                    {
                        PrineraAVSPInvoke.CL_Callback m_progressCallback = val =>
                        {
                            // Progress is read as a 32-bit value and raised as text in a
                            // MediaVoiceOverCallback message. Only the exact text "100" finishes
                            // the merge; 99, for example, just reports progress.
                            string value = Convert.ToString(Marshal.ReadInt32(val));
                            RaiseInformationMessageEvent(InformationMessageType.MediaVoiceOverCallback, value);
                            if (value == "100")
                            {
                                // The native merge is stopped before its output is moved. Then
                                // "C:\m\Screen_1_out.mp4" replaces "C:\m\Screen_1.mp4", with no
                                // backup kept.
                                PrineraAVSPInvoke.CL_MediaProcessVoiceOverStop();
                                try
                                {
                                    File.Replace(Path.GetDirectoryName(videoFilePath) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(videoFilePath) + "_out.mp4", videoFilePath, null);
                                    // The .wav is deleted only after a successful replace, because
                                    // both calls share one try. A failure is logged and the .wav
                                    // is kept.
                                    File.Delete(audioFilePath);
                                }
                                catch (Exception replaceException)
                                {
                                    RaiseInformationMessageEvent(InformationMessageType.Log, "Media voice-over file replace failed", replaceException);
                                }
                                voiceOverInProgress = false;
                            }
                            return 0;
                        };

                        try
                        {
                            PrineraAVSPInvoke.CL_SetCallback(m_progressCallback);
                            PrineraAVSPInvoke.CL_MediaProcessGetVoiceOverPercentage();
                            GC.KeepAlive(m_progressCallback);
                        }
                        finally
                        {
                            // The finally clears the flag when the percentage call returns or
                            // throws, so the caller's wait ends even if "100" never arrives.
                            voiceOverInProgress = false;
                        }
                    }));
                    RaiseInformationMessageEvent(InformationMessageType.Log, "Media voice-over percentage callback in progress.");
                }
            }
            catch (DllNotFoundException ex)
            {
                // Both catch blocks also clear the flag, so the wait below ends at once after a
                // failed start.
                voiceOverInProgress = false;
                errorCode = 1;
                RaiseInformationMessageEvent(InformationMessageType.Log, ex.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.DllNotFound), ex);
            }
            catch (Exception exception)
            {
                voiceOverInProgress = false;
                RaiseInformationMessageEvent(InformationMessageType.Log, "Media voice-over start failed", exception);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.StartMediaTrimFailed), exception);
            }
            // The calling thread waits here until the progress callback sees the value "100", the
            // percentage call returns, or the start fails. Stop on Screen or WebcamScreen reaches
            // this method, so that stop does not return until the merge ends.
            while (voiceOverInProgress)
            {
                // voiceOverInProgress is a captured local shared with the worker thread; the
                // memory barrier makes each pass read it again rather than reuse a cached value.
                // The loop spins without sleeping until the flag is cleared.
                Thread.MemoryBarrier();
            }
        }

        /// <summary>
        /// Stop media recording.
        /// </summary>
        /// <returns>Returns true if Worker successfully started stop recording else false</returns>
        private bool StopRecording(bool isRecordingCancelled = false)
        {
            // Acts on the stored mode. Stop runs the native stop and the result handling. Preview
            // only stops the media player and raises no completion event. Any other mode only
            // raises the StopRecording message. The result is true unless an exception escapes
            // these steps.
            bool continueProcess = false;
            try
            {
                RaiseInformationMessageEvent(InformationMessageType.General, InformationMessage.GetMessage(InformationMessageKey.StopRecording));
                if (MediaPlayerMode.Stop == _mediaPlayerMode)
                {
                    // Reset before stopping, so a StartRecording entered meanwhile waits.
                    // StopRecording(mediaType) catches its own exceptions, so
                    // HandleRecordingStopResult always runs and sets the event again in its
                    // finally.
                    _startStopRecordingSynchro.Reset();
                    int result = StopRecording(_currentMediaType, isRecordingCancelled);
                    HandleRecordingStopResult(result, isRecordingCancelled);
                    // StartMediaSave is raised only after HandleRecordingStopResult has already
                    // raised RecordingCompleted and its Done message.
                    RaiseInformationMessageEvent(InformationMessageType.General, InformationMessage.GetMessage(InformationMessageKey.StartMediaSave));
                }
                else if (MediaPlayerMode.Preview == _mediaPlayerMode)
                {
                    _mediaPlayerClient.MediaPlayer.Stop();
                    RaiseInformationMessageEvent(InformationMessageType.General, InformationMessage.GetMessage(InformationMessageKey.StopPreviewSuccess));
                }

                continueProcess = true;
            }
            catch (DllNotFoundException dllNotFoundException)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, dllNotFoundException.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.DllNotFound), dllNotFoundException);
            }
            catch (Exception exception)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, "Occured in StopRecording", exception);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.StopRecordingFail), exception);
            }
            return continueProcess;
        }

        /// <summary>
        /// Stop recording based on media type
        /// </summary>
        /// <param name="mediaType">Type of media.</param>
        /// <returns>Returns integer value of error code.</returns>
        private int StopRecording(Prinera.Contracts.Metadata.MediaType mediaType, bool isRecordingCancelled)
        {
            int errorCode = 0;
            try
            {
                // For every media type the preview player is stopped first, then the matching
                // native recorder.
                StopPreviewPlayer();
                switch (mediaType)
                {
                    case Prinera.Contracts.Metadata.MediaType.Audio:
                        errorCode = PrineraAVSPInvoke.CL_VoiceStopRecording();
                        break;
                    case Prinera.Contracts.Metadata.MediaType.Webcam:
                        long postRetainedTime = 0;
                        // The retained-time output of the webcam stop is not used. The preview
                        // window is hidden afterwards.
                        errorCode = PrineraAVSPInvoke.CL_WebCamStopRecording(SelectedVideoDevice, ref postRetainedTime);
                        _mediaPlayerClient.PreviewPlayer.ToggleWebCamPreview(false);
                        break;
                    case Prinera.Contracts.Metadata.MediaType.Screen:
                    case Prinera.Contracts.Metadata.MediaType.ScreenWebcam:
                        // Screen and ScreenWebcam share one native stop. In a Remote Desktop
                        // session, and only when not cancelled, the separate .wav is merged into
                        // the video before this method returns; the merge does not change the
                        // returned code.
                        errorCode = PrineraAVSPInvoke.CL_ScreenStopRecording();
                        if (!isRecordingCancelled && SystemInformation.TerminalServerSession)
                        {
                            MediaVoiceOverProcessStart(_currentRecordedMediaFileName, _currentAudioWavMediaFileName);
                        }
                        break;
                }
            }
            catch (DllNotFoundException ex)
            {
                // A missing DLL returns 1 as the failure code.
                errorCode = 1;
                RaiseInformationMessageEvent(InformationMessageType.Log, ex.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.StopRecordingFail), ex);
            }
            catch (Exception exception)
            {
                // An unexpected exception returns the DeleteRecordedMediaFileFailed code.
                // HandleRecordingStopResult then treats the stop as failed, deletes the output
                // file and reports that key.
                errorCode = (int)ClientExceptionMessageKey.DeleteRecordedMediaFileFailed;
                RaiseInformationMessageEvent(InformationMessageType.Log, "Occured in stopRecording(mediatype)", exception);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.StopRecordingFail), exception);
            }

            return errorCode;
        }

        /// <summary>
        /// Handle any response from the stop recording.
        /// </summary>
        /// <param name="response">Response as interger ID.</param>
        private void HandleRecordingStopResult(int response, bool isRecordingCancelled = false)
        {
            // In Stop mode, a code equal to None reports success through RecordingCompleted(true).
            // Any other code deletes the output file, clears its name and reports
            // RecordingCompleted(false), with the key's message when the code is a member of
            // ClientExceptionMessageKey. Outside Stop mode the result is always reported as a
            // failure.
            try
            {
                if (MediaPlayerMode.Stop == _mediaPlayerMode)
                {
                    if (response != (int)ClientExceptionMessageKey.None)
                    {
                        var exceptionMessageKey = ClientExceptionMessageKey.None;
                        try
                        {

                            RaiseInformationMessageEvent(InformationMessageType.Log, "Occured in HandleRecordingStopResult response is: " + Convert.ToString(response) + InformationMessage.GetMessage(InformationMessageKey.StopRecordingFail));
                            RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.StopRecordingFail));
                            StopPreviewPlayer();
                            // Deletes the failed output file. When the file exists, its name is
                            // cleared in finally even if the delete throws, so a cancel cleanup in
                            // the finally below finds no name.
                            if (File.Exists(_currentRecordedMediaFileName))
                            {
                                try
                                {
                                    File.Delete(_currentRecordedMediaFileName);
                                    RaiseInformationMessageEvent(InformationMessageType.Log, "Occured In HandleRecordingStopResult: " + string.Format(InformationMessage.GetMessage(InformationMessageKey.DeleteMediaSuccess), _currentRecordedMediaFileName));
                                }
                                catch
                                {
                                    _currentRecordedMediaFileName = string.Empty;
                                }
                                finally
                                {
                                    _currentRecordedMediaFileName = string.Empty;
                                }
                            }

                            try
                            {
                                // A response that is a member, such as
                                // WebcamIsUsedByOtherApplication, puts that key's message into
                                // RecordingCompleted. An unknown code gives
                                // RecordingCompleted(false) with no message.
                                if (Enum.IsDefined(typeof(Utilities.General.ClientExceptionMessageKey), response))
                                {
                                    exceptionMessageKey = (ClientExceptionMessageKey)response;
                                }
                            }
                            catch
                            {
                                RaiseInformationMessageEvent(InformationMessageType.Log, "Occured in HandleRecordingStopResult when ClientExceptionMessageKey not found: " + ClientException.GetExceptionMessage(ClientExceptionMessageKey.DeleteRecordedMediaFileFailed));
                            }
                        }
                        catch (Exception exception)
                        {
                            RaiseInformationMessageEvent(InformationMessageType.Log, "Occured in StopPreviewPlayer of HandleRecordingStopResult", exception);
                        }

                        if (exceptionMessageKey != ClientExceptionMessageKey.None)
                        {
                            RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.ErrorMediaSave));
                            RaiseInformationMessageEvent(InformationMessageType.Log, "Occured in HandleRecordingStopResult when ClientExceptionMessageKey is not none: " + ClientException.GetExceptionMessage(exceptionMessageKey));

                            if (RecordingCompleted != null)
                            {
                                RecordingCompleted(this, new RecordingCompletedEventArgs(false, ClientException.GetExceptionMessage(exceptionMessageKey)));
                            }
                        }
                        else if (RecordingCompleted != null)
                        {
                            RecordingCompleted(this, new RecordingCompletedEventArgs(false));
                        }
                    }
                    else
                    {
                        RaiseInformationMessageEvent(InformationMessageType.Success, InformationMessage.GetMessage(InformationMessageKey.StopRecordingSuccess));
                        // RecordingCompleted handlers run before the finally sets the stop event.
                        // A handler that starts a new recording on this thread therefore waits the
                        // full 5000 ms in StartRecording's WaitOne.
                        if (RecordingCompleted != null)
                        {
                            RecordingCompleted(this, new RecordingCompletedEventArgs(true));
                        }
                        RaiseInformationMessageEvent(InformationMessageType.Success, InformationMessage.GetMessage(InformationMessageKey.StopMediaSave));
                        RaiseInformationMessageEvent(InformationMessageType.Log, string.Format(InformationMessage.GetMessage(InformationMessageKey.CurrentMediaInformation), CurrentMediaType.ToString(), CurrentRecordedMediaFileName));
                    }
                }
                else
                {
                    RaiseInformationMessageEvent(InformationMessageType.Log, "Occured in HandleRecordingStopResult when MediaplayerMode is not none: " + InformationMessage.GetMessage(InformationMessageKey.ErrorMediaSave));
                    RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.ErrorMediaSave));


                    if (RecordingCompleted != null)
                    {
                        RecordingCompleted(this, new RecordingCompletedEventArgs(false));
                    }
                }
            }
            catch (Exception exception)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, "Occured in HandleRecordingStopResult", exception);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.ErrorMediaSave));

            }
            finally
            {
                // The finally runs after every outcome: the stop event is set, then cancelled
                // recordings have their files removed, and all others get the Done message, which
                // is also raised after failures.
                _startStopRecordingSynchro.Set();
                if (isRecordingCancelled)
                {
                    DeleteMediaFilesOnCancel();
                }
                else
                {
                    RaiseInformationMessageEvent(InformationMessageType.Done, "Media saved to disk");
                }

                // A stored StopRecordingException removes the region overlay. When
                // RecordingStopped has subscribers, the exception is raised and cleared; without
                // subscribers it stays set.
                if (StopRecordingException != null)
                {
                    RemoveRectangle();
                    if (RecordingStopped != null)
                    {
                        RecordingStoppedMessageEvent(); // Raise RecordingStopped event and set the exception raised to null.
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the media files on cancel when cancel button is clicked (only if video media is not saved already to database)
        /// </summary>
        public void DeleteMediaFilesOnCancel()
        {
            try
            {
                // Side files are found by cutting the recorded name at its last '.', so
                // "C:\m\Screen_1.mp4" gives "C:\m\Screen_1.xml", "C:\m\Screen_1.jpg" and
                // "C:\m\Screen_1Web.jpg". An empty name, as a failure cleanup leaves, has no '.',
                // so Substring throws and the exception is only logged.
                string mediaMetaInformationFile = string.Format("{0}.xml", CurrentRecordedMediaFileName.Substring(0, CurrentRecordedMediaFileName.LastIndexOf('.')));
                string mediaThumbnailFile = string.Format("{0}.jpg", CurrentRecordedMediaFileName.Substring(0, CurrentRecordedMediaFileName.LastIndexOf('.')));
                string mediaWebcamThumbnailFile = string.Format("{0}Web.jpg", CurrentRecordedMediaFileName.Substring(0, CurrentRecordedMediaFileName.LastIndexOf('.')));

                // An existing .xml marks the media as already saved, so nothing is deleted.
                // Otherwise the media file and both thumbnails are removed where they exist.
                if (!File.Exists(mediaMetaInformationFile))
                {
                    if (File.Exists(CurrentRecordedMediaFileName))
                    {
                        File.Delete(CurrentRecordedMediaFileName);
                    }
                    if (File.Exists(mediaThumbnailFile))
                    {
                        File.Delete(mediaThumbnailFile);
                    }
                    if (File.Exists(mediaWebcamThumbnailFile))
                    {
                        File.Delete(mediaWebcamThumbnailFile);
                    }
                }
            }
            catch (Exception exception)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, exception.Message);
            }
        }

        /// <summary>
        /// Stop any preview running in the preview player side.
        /// </summary>
        private void StopPreviewPlayer()
        {
            // DoEvents lets the UI handle the stop before the caller continues. It can also run
            // other pending UI handlers, including commands on this instance.
            _mediaPlayerClient.PreviewPlayer.StopPreview();
            Application.DoEvents();
        }

        /// <summary>
        /// Fill rectangle.
        /// </summary>
        /// <returns></returns>
        private PrineraAVSPInvoke.LPRECT FillRectangle()
        {
            // StartPoint gives left and top and EndPoint gives right and bottom, with no
            // reordering. Start (100, 50) and end (740, 410) give left 100, top 50, right 740 and
            // bottom 410, while a drag up and to the left gives left greater than right. Without
            // both points every field stays 0.
            PrineraAVSPInvoke.LPRECT displayRectangle = new PrineraAVSPInvoke.LPRECT();
            if (StartPoint.HasValue && EndPoint.HasValue)
            {
                displayRectangle.left = StartPoint.Value.X;
                displayRectangle.top = StartPoint.Value.Y;
                displayRectangle.bottom = EndPoint.Value.Y;
                displayRectangle.right = EndPoint.Value.X;
            }

            return displayRectangle;
        }

        /// <summary>
        /// Set all settings of AVS...
        /// </summary>
        private void SetAVSDirectorySettings()
        {
            // Rebuilt on every call from the current values: the log directory from
            // LogFileStoragePath, the media directory from the client's MediaStoragePath, and
            // qt-faststart.exe beside the executing assembly, so an assembly in "C:\App" gives
            // "C:\App\qt-faststart.exe".
            PrineraAVSPInvoke.PrineraSettingsParam prineraSettingsParam = new PrineraAVSPInvoke.PrineraSettingsParam();
            prineraSettingsParam.logFileDirectory = LogFileStoragePath;
            prineraSettingsParam.mediaDirectory = _mediaPlayerClient.MediaStoragePath;
            prineraSettingsParam.qtFastStartExecDirectory = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), ClientFacade.QtFastStartExeName);
            // Write all OEM properties to AVS Media settings.. 
            PrineraAVSPInvoke.CC_InitSettings(ref  prineraSettingsParam);
        }

        /// <summary>
        /// Pause recording.
        /// </summary>
        /// <returns>Returns true if start recording successfully to go the mediaplayer screen otherwise false.</returns>
        private bool PauseRecording()
        {
            // Pauses the native recorder for _currentMediaType; Screen and ScreenWebcam share one
            // native pause. The CancelEventArgs is never given to a handler, so the body always
            // runs. A failing code other than the microphone one goes through the same cleanup as
            // StartRecording.
            int errorCode = 0;
            bool isCompleted = false;
            try
            {
                CancelEventArgs e = new CancelEventArgs(false);
                SetAVSDirectorySettings();
                if (!e.Cancel)
                {
                    RaiseInformationMessageEvent(InformationMessageType.General, InformationMessage.GetMessage(InformationMessageKey.PauseRecordingInitiated));
                    var mediaType = _currentMediaType;
                    // Pause and Resume keep the current output name, so the failure cleanup below
                    // deletes the file of the ongoing recording.
                    _currentScreenVideoMediaFileName = string.Empty; // reset media filename..
                    RaiseInformationMessageEvent(InformationMessageType.Log, string.Format(InformationMessage.GetMessage(InformationMessageKey.CurrentMediaInformation), CurrentMediaType.ToString(), CurrentRecordedMediaFileName));

                    switch (mediaType)
                    {
                        case Prinera.Contracts.Metadata.MediaType.Audio:
                            errorCode = PrineraAVSPInvoke.CL_VoicePauseRecording();
                            
                            break;

                        case Prinera.Contracts.Metadata.MediaType.Webcam:
                            errorCode = PrineraAVSPInvoke.CL_WebCamPauseRecording(SelectedVideoDevice);
                            
                            break;

                        case Prinera.Contracts.Metadata.MediaType.Screen:


                            errorCode = PrineraAVSPInvoke.CL_ScreenPauseRecording();
                            break;
                        case Prinera.Contracts.Metadata.MediaType.ScreenWebcam:
                            errorCode = PrineraAVSPInvoke.CL_ScreenPauseRecording();
                            break;
                    }
                    if (errorCode != 0)
                    {
                        // As in StartRecording, the microphone-off code counts as success and only
                        // raises a warning.
                        if ((int)ClientExceptionMessageKey.MicTurnedOffOrNoMicrophoneDetected == errorCode)
                        {
                            RaiseInformationMessageEvent(InformationMessageType.Warning, ClientException.GetExceptionMessage(ClientExceptionMessageKey.MicTurnedOffOrNoMicrophoneDetected));
                            isCompleted = true;
                            
                        }
                        else
                        {
                            var exceptionMessageKey = ClientExceptionMessageKey.None;
                            try
                            {
                                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.PauseRecordingFail));
                                StopPreviewPlayer();
                                StopRecordingException = new Exception(InformationMessage.GetMessage(InformationMessageKey.PauseRecordingFail));

                                // _mediaPlayerMode is Pause here, so this call only raises its
                                // StopRecording message and does not stop the native recorder.
                                StopRecording(false); // On Exception isCancelRecording should always be false..becuase mediafiles are purposefully deleted on preview cancel isCancelRecording==true
                                try
                                {
                                    if (File.Exists(_currentRecordedMediaFileName))
                                    {
                                        try
                                        {
                                            File.Delete(_currentRecordedMediaFileName);
                                            RaiseInformationMessageEvent(InformationMessageType.Log, string.Format(InformationMessage.GetMessage(InformationMessageKey.DeleteMediaSuccess), _currentRecordedMediaFileName));
                                        }
                                        catch
                                        {
                                            _currentRecordedMediaFileName = string.Empty;
                                        }
                                        finally
                                        {
                                            _currentRecordedMediaFileName = string.Empty;
                                        }
                                    }

                                    if (Enum.IsDefined(typeof(Utilities.General.ClientExceptionMessageKey), errorCode))
                                    {
                                        exceptionMessageKey = (ClientExceptionMessageKey)errorCode;
                                    }
                                }
                                catch
                                {
                                    RaiseInformationMessageEvent(InformationMessageType.Log, ClientException.GetExceptionMessage(ClientExceptionMessageKey.DeleteRecordedMediaFileFailed));
                                }
                            }
                            catch (Exception exception)
                            {
                                RaiseInformationMessageEvent(InformationMessageType.Log, exception.Message);
                            }

                            if (exceptionMessageKey != ClientExceptionMessageKey.None)
                            {
                                RaiseInformationMessageEvent(InformationMessageType.Error, ClientException.GetExceptionMessage(exceptionMessageKey));
                            }
                        }
                    }
                    else
                    {
                        RaiseInformationMessageEvent(InformationMessageType.Success, InformationMessage.GetMessage(InformationMessageKey.PauseRecordingCompleted));
                        isCompleted = true;
                    }
                }

                return isCompleted;
            }
            catch (DllNotFoundException ex)
            {
                errorCode = 1;
                RaiseInformationMessageEvent(InformationMessageType.Log, ex.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.DllNotFound), ex);
            }
            catch (Exception exception)
            {
                // Unexpected exceptions stop the preview and store the exception for
                // RecordingStopped, without deleting the output file.
                StopPreviewPlayer();
                StopRecordingException = exception;
                StopRecording(false); // On Exception isCancelRecording should always be false..becuase mediafiles are purposefully deleted on preview cancel isCancelRecording==true
                RaiseInformationMessageEvent(InformationMessageType.Log, exception.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.PauseRecordingFail), exception);
            }

            return isCompleted;
        }

        /// <summary>
        /// Resume recording.
        /// </summary>
        /// <returns>Returns true if start recording successfully to go the mediaplayer screen otherwise false.</returns>
        private bool ResumeRecording()
        {
            // Works like PauseRecording but calls the resume functions. For Webcam the preview
            // player is started again before the native resume, and a failing code deletes the
            // output file as in the pause path.
            int errorCode = 0;
            bool isCompleted = false;
            try
            {
                CancelEventArgs e = new CancelEventArgs(false);
                SetAVSDirectorySettings();
                if (!e.Cancel)
                {
                    RaiseInformationMessageEvent(InformationMessageType.General, InformationMessage.GetMessage(InformationMessageKey.ResumeRecordingInitiated));
                    var mediaType = _currentMediaType;
                    _currentScreenVideoMediaFileName = string.Empty; // reset media filename..
                    RaiseInformationMessageEvent(InformationMessageType.Log, string.Format(InformationMessage.GetMessage(InformationMessageKey.CurrentMediaInformation), CurrentMediaType.ToString(), CurrentRecordedMediaFileName));
                    switch (mediaType)
                    {
                        case Prinera.Contracts.Metadata.MediaType.Audio:
                            errorCode = PrineraAVSPInvoke.CL_VoiceResumeRecording();
                            break;
                        case Prinera.Contracts.Metadata.MediaType.Webcam:
                            _mediaPlayerClient.PreviewPlayer.StartPreview();
                            errorCode = PrineraAVSPInvoke.CL_WebCamResumeRecording(SelectedVideoDevice);
                            break;

                        case Prinera.Contracts.Metadata.MediaType.Screen:
                            errorCode = PrineraAVSPInvoke.CL_ScreenResumeRecording();
                            break;
                        case Prinera.Contracts.Metadata.MediaType.ScreenWebcam:
                            errorCode = PrineraAVSPInvoke.CL_ScreenResumeRecording();
                            break;
                    }
                    if (errorCode != 0)
                    {
                        if ((int)ClientExceptionMessageKey.MicTurnedOffOrNoMicrophoneDetected == errorCode)
                        {
                            RaiseInformationMessageEvent(InformationMessageType.Warning, ClientException.GetExceptionMessage(ClientExceptionMessageKey.MicTurnedOffOrNoMicrophoneDetected));
                            isCompleted = true;
                          
                        }
                        else
                        {
                            var exceptionMessageKey = ClientExceptionMessageKey.None;
                            try
                            {
                                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.ResumeRecordingFail));
                                StopPreviewPlayer();
                                StopRecordingException = new Exception(InformationMessage.GetMessage(InformationMessageKey.ResumeRecordingFail));
                                // _mediaPlayerMode is Resume here, so this call does no native
                                // stop.
                                StopRecording(false); // On Exception isCancelRecording should always be false..becuase mediafiles are purposefully deleted on preview cancel isCancelRecording==true
                                try
                                {
                                    if (File.Exists(_currentRecordedMediaFileName))
                                    {
                                        try
                                        {
                                            File.Delete(_currentRecordedMediaFileName);
                                            RaiseInformationMessageEvent(InformationMessageType.Log, string.Format(InformationMessage.GetMessage(InformationMessageKey.DeleteMediaSuccess), _currentRecordedMediaFileName));
                                        }
                                        catch
                                        {
                                            _currentRecordedMediaFileName = string.Empty;
                                        }
                                        finally
                                        {
                                            _currentRecordedMediaFileName = string.Empty;
                                        }
                                    }

                                    if (Enum.IsDefined(typeof(Utilities.General.ClientExceptionMessageKey), errorCode))
                                    {
                                        exceptionMessageKey = (ClientExceptionMessageKey)errorCode;
                                    }
                                }
                                catch
                                {
                                    RaiseInformationMessageEvent(InformationMessageType.Log, ClientException.GetExceptionMessage(ClientExceptionMessageKey.DeleteRecordedMediaFileFailed));
                                }
                            }
                            catch (Exception exception)
                            {
                                RaiseInformationMessageEvent(InformationMessageType.Log, exception.Message);
                            }

                            if (exceptionMessageKey != ClientExceptionMessageKey.None)
                            {
                                RaiseInformationMessageEvent(InformationMessageType.Error, ClientException.GetExceptionMessage(exceptionMessageKey));
                            }
                        }
                    }
                    else
                    {
                        RaiseInformationMessageEvent(InformationMessageType.Success, InformationMessage.GetMessage(InformationMessageKey.ResumeRecordingCompleted));
                        isCompleted = true;
                    }
                }

                return isCompleted;
            }
            catch (DllNotFoundException ex)
            {
                errorCode = 1;
                RaiseInformationMessageEvent(InformationMessageType.Log, ex.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.DllNotFound), ex);
            }
            catch (Exception exception)
            {
                StopPreviewPlayer();
                StopRecordingException = exception;
                StopRecording(false); // On Exception isCancelRecording should always be false..becuase mediafiles are purposefully deleted on preview cancel isCancelRecording==true
                RaiseInformationMessageEvent(InformationMessageType.Log, exception.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.ResumeRecordingFail), exception);
            }

            return isCompleted;
        }


        /// <summary>
        /// Start voice recording.
        /// </summary>
        public void StartVoiceRecording()
        {
            // Starts native voice capture on the selected input with null instead of an output
            // file, unlike the Audio start in StartRecording. On success, a thread-pool worker
            // registers AudioVolumeCallback and calls the native volume-level function.
            int errorCode;
            try
            {
                MuteAudio(false);
                errorCode = PrineraAVSPInvoke.CL_VoiceStartRecording(null, SelectedAudioDevice - 1, false, null);

                if (errorCode != 0)
                {
                    // Only the enumerate-failure code is logged; other nonzero codes return
                    // without any event.
                    if ((int)ClientExceptionMessageKey.FailedToEnumerateAudioDevice == errorCode)
                    {
                        RaiseInformationMessageEvent(InformationMessageType.Log, "No Audio device found");
                    }
                }
                else
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object obj)
                    {
                        PrineraAVSPInvoke.CL_Callback m_progressCallback = new PrineraAVSPInvoke.CL_Callback(AudioVolumeCallback);
                        PrineraAVSPInvoke.CL_SetCallback(m_progressCallback);

                        PrineraAVSPInvoke.CL_VoiceGetVolumeLevel();
                        // KeepAlive placed after the volume call keeps the delegate reachable
                        // while that call runs on the worker.
                        GC.KeepAlive(m_progressCallback);
                    }));
                }
            }
            catch (DllNotFoundException ex)
            {
                errorCode = 1;
                RaiseInformationMessageEvent(InformationMessageType.Log, ex.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.DllNotFound), ex);
            }
            catch (Exception exception)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, "Start Voice Recording failed", exception);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.StartRecordingFail), exception);
            }
        }

        /// <summary>
        /// Reads the 32-bit value the native side points to and raises it as text in a Callback
        /// message. It returns 0 to the native caller in every case.
        /// </summary>
        private int AudioVolumeCallback(IntPtr val)
        {
            RaiseInformationMessageEvent(InformationMessageType.Callback, Convert.ToString(Marshal.ReadInt32(val)));
            return 0;

        }
        public void StopVoiceRecording()
        {
            try
            {
                // The native return code is ignored; only exceptions produce events.
                PrineraAVSPInvoke.CL_VoiceStopRecording();
            }
            catch (DllNotFoundException ex)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, ex.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.DllNotFound), ex);
            }
            catch (Exception exception)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, "Stop Voice Recording failed.", exception);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.StopRecordingFail), exception);
            }
        }


        #endregion

        #region Raise events

        /// <summary>
        /// Invoke Media Trimming Process
        /// </summary>
        /// <param name="fileName">Webcam or Video-Webcam recorded file.</param>
        public void MediaTrimProcessStart(string fileName, int[] chopTimeStamps, int numberOfChopTimeStamps)
        {
            int errorCode = 0;
            try
            {
                // Path.Combine returns its second part when that part is rooted, so an absolute
                // "C:\m\a.mp4" gives the output "C:\m\a.mp4.mp4", and a bare "a.mp4" gives
                // "a.mp4.mp4". The timestamps and their count go to the native trim unchanged.
                errorCode = PrineraAVSPInvoke.CL_MediaProcessTrimStart(fileName, Path.Combine(Path.GetDirectoryName(fileName), fileName + ".mp4"), chopTimeStamps, numberOfChopTimeStamps);
                if (errorCode != 0)
                {
                    RaiseInformationMessageEvent(InformationMessageType.Log, "Media trimming start failed");
                }
                else
                {
                    RaiseInformationMessageEvent(InformationMessageType.Log, "Media trimming started.");
                    // Unlike MediaVoiceOverProcessStart, this returns without waiting. Progress
                    // arrives through TrimPercentageCallback as MediaTrimCallback messages, and
                    // the caller ends the job with MediaTrimProcessStop.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object obj)
                    {
                        PrineraAVSPInvoke.CL_Callback m_progressCallback = new PrineraAVSPInvoke.CL_Callback(TrimPercentageCallback);
                        PrineraAVSPInvoke.CL_SetCallback(m_progressCallback);

                        PrineraAVSPInvoke.CL_MediaProcessGetTrimPercentage();
                        GC.KeepAlive(m_progressCallback);
                    }));

                    RaiseInformationMessageEvent(InformationMessageType.Log, "Media trimming percentage callback in progress.");
                }
            }
            catch (DllNotFoundException ex)
            {
                errorCode = 1;
                RaiseInformationMessageEvent(InformationMessageType.Log, ex.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.DllNotFound), ex);
            }
            catch (Exception exception)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, "Media trimming start failed", exception);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.StartMediaTrimFailed), exception);
            }
        }

        private int TrimPercentageCallback(IntPtr val)
        {
            // Reads the value like the other callbacks: the 32-bit value pointed to is raised as
            // text.
            RaiseInformationMessageEvent(InformationMessageType.MediaTrimCallback, Convert.ToString(Marshal.ReadInt32(val)));
            return 0;
        }

        /// <summary>
        /// Released trim process.
        /// </summary>
        public void MediaTrimProcessStop(string fileName)
        {
            int errorCode = 0;
            try
            {
                // The native stop code is only logged; a nonzero code raises no error event.
                errorCode = PrineraAVSPInvoke.CL_MediaProcessTrimStop(fileName);
                RaiseInformationMessageEvent(InformationMessageType.Log, "Media trimming process completed successfully.");
                if (errorCode != 0)
                {
                    RaiseInformationMessageEvent(InformationMessageType.Log, "Media trimming stop failed");
                }
            }
            catch (DllNotFoundException ex)
            {
                errorCode = 1;
                RaiseInformationMessageEvent(InformationMessageType.Log, ex.Message);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.DllNotFound), ex);
            }
            catch (Exception exception)
            {
                RaiseInformationMessageEvent(InformationMessageType.Log, "Media trimming stop failed", exception);
                RaiseInformationMessageEvent(InformationMessageType.Error, InformationMessage.GetMessage(InformationMessageKey.StopMediaTrimFailed), exception);
            }
        }

        /// <summary>
        /// Invoke media add slide process.
        /// </summary>
        /// <param name="fileName">Webcam or Video-Webcam recorded file.</param>
        public void MediaAddSlideProcessStart(string fileName, byte[] startSlideDataBuffer, byte[] endSlideDataBuffer)
        {
        }

        /// <summary>
        /// Media add slide percentage callback
        /// </summary>
        private int AddSlidePercentageCallback(IntPtr val)
        {
            RaiseInformationMessageEvent(InformationMessageType.MediaAddSlideCallback, Convert.ToString(Marshal.ReadInt32(val)));
            return 0;
        }

        /// <summary>
        /// Media Add Slide Process Stop
        /// </summary>
        public void MediaAddSlideProcessStop()
        {
        }

        /// <summary>
        /// Enable the clickthrough window within the transparent window
        /// </summary>
        /// <param name="hwnd">window handle</param>
        /// <param name="clickThrough">true or false</param>
        public void GetDesktopAccess(IntPtr hwnd, bool clickThrough)
        {
            try
            {
                // The pointer size picks the call pair: 8 bytes means a 64-bit process, which uses
                // the Ptr variants of the window-long functions.
                bool is64BitProcess = Marshal.SizeOf(typeof(IntPtr)) == 8;
                int windowStyle;

                if (is64BitProcess)
                {
                    windowStyle = User32.GetWindowLongPtr(hwnd, User32.GWL_EXSTYLE);
                }
                else
                {
                    windowStyle = User32.GetWindowLong(hwnd, User32.GWL_EXSTYLE);
                }

                // Only the WS_EX_TRANSPARENT bit of the extended style changes. OR sets it for
                // click-through, AND with its complement clears it, and every other style bit read
                // above is written back unchanged.
                if (clickThrough)
                {
                    if (is64BitProcess)
                    {
                        User32.SetWindowLongPtr(hwnd, User32.GWL_EXSTYLE, windowStyle | User32.WS_EX_TRANSPARENT); 
                    }
                    else
                    {
                        User32.SetWindowLong(hwnd, User32.GWL_EXSTYLE, windowStyle | User32.WS_EX_TRANSPARENT);
                    }
                }
                else
                {
                    if (is64BitProcess)
                    {
                        User32.SetWindowLongPtr(hwnd, User32.GWL_EXSTYLE, windowStyle & ~User32.WS_EX_TRANSPARENT);
                    }
                    else
                    {
                        User32.SetWindowLong(hwnd, User32.GWL_EXSTYLE, windowStyle & ~User32.WS_EX_TRANSPARENT);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged.
                RaiseInformationMessageEvent(InformationMessageType.Log, ex.Message);
            }
        }



        /// <summary>
        /// Get Cancel Flag
        /// </summary>
        private bool IsRecordingCancelled()
        {
            bool toReturn = false;
            // The flag is read and written under lockObject, because Stop commands and the
            // countdown checks in StartRecording reach it at different points, including from UI
            // handlers that run during DoEvents.
            lock (lockObject)
            {
                toReturn = _stoppedRecording;
            }
            return toReturn;
        }

        /// <summary>
        /// Sets the workers stop recording flag for client..
        /// </summary>
        /// <param name="cancelled">if set to <c>true</c> [cancelled].</param>
        private void SetCancelRecordingFlag(bool cancelled)
        {
            lock (lockObject)
            {
                _stoppedRecording = cancelled;
            }
        }

        /// <summary>
        /// Raise information message event.
        /// </summary>
        /// <param name="infoMessageType">InformationMessage type</param>
        /// <param name="message">Information Message</param>
        private void RaiseInformationMessageEvent(InformationMessageType infoMessageType, string message)
        {
            // Handlers run synchronously on whichever thread raises the message. With no
            // subscribers the message is dropped.
            if (OnInformationMessage != null)
            {
                OnInformationMessage(this, new InformationMessageEventArgs(new InformationMessage(infoMessageType, message)));
            }
        }

        /// <summary>
        /// RecordingStopped Event
        /// </summary>
        private void RecordingStoppedMessageEvent()
        {
            // Callers check RecordingStopped for null first. The exception is attached to an Error
            // message and cleared only after the handlers return, so handlers can still read
            // StopRecordingException.
            RecordingStopped(this, new InformationMessageEventArgs(
                new InformationMessage(InformationMessageType.Error, StopRecordingException)));
            StopRecordingException = null;
        }

        /// <summary>
        /// Raise information message event.
        /// </summary> 
        private void RaiseInformationMessageEvent(InformationMessageType infoMessageType, string message, Exception exception)
        {
            if (OnInformationMessage != null)
            {
                // Same as the two-argument overload, but the exception, which may be null, is
                // attached to the message before it is raised.
                var eventArgs = new InformationMessageEventArgs(new InformationMessage(infoMessageType, message));
                eventArgs.InfoMessage.ExceptionObject = exception;
                OnInformationMessage(this, eventArgs);
            }
        }
        #endregion

        #endregion

    }
}
