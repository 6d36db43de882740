/*
 * Sits between the recording views and the media facade: it turns view requests into facade
 * commands and re-raises facade notifications as its own events. A recording begins when
 * StartRecording or SelectAreaToRecord chooses the output file and capture area, and the private
 * StartRecording sends the Record command. The facade's countdown and completion callbacks then
 * set IsCurrentlyRecording and the start and stop times. Stop, pause and resume change the
 * cancelled and paused flags, and device notifications that arrive during an active recording wait
 * in flags until StopRecording. The same class also forwards trimming and slide-overlay work,
 * downloads slide files from S3 with MD5 checks, syncs session metadata and saves it as XML beside
 * the media.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;

using Prinera.Client.Model;
using Prinera.Client.Utilities;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.ClientServerShared.MediaService;
using Prinera.Contracts;
using Prinera.Contracts.Deployment;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Metadata;
using Prinera.RemoteStorage;
using Prinera.UI.Core.MediaManager;

using Microsoft.Win32;

using ClientDiagService = Prinera.ClientServerShared.ClientDiagnosticService;
using CoreMediaPlayer = Prinera.UI.Core.MediaPlayer;
using System.Diagnostics.CodeAnalysis;
using Prinera.Utilities.Localization;
using Prinera.Utilities.Networking;
using Prinera.Utilities.WebService;
using Prinera.ClientServerShared.ClientMediaIO;

using System.Security.AccessControl;
using Prinera.ClientServerShared.ProductService.DataContracts;
using Prinera.ClientServerShared.ProductService;
using Prinera.Client.Views;


namespace Prinera.Client.ViewModel.MediaManager
{
    /// <summary>
    /// Class to control of Media Record/play
    /// </summary>
    internal class MediaController : IMediaController
    {
        #region fields

        /// <summary>
        /// Player client resolved once in Initialize; the facade wraps this same instance, and
        /// CurrentOutputFile and MediaPlayerClient both read and write it directly.
        /// </summary>
        private IMediaPlayerClient _mediaPlayerClient;
        /// <summary>
        /// Facade that carries out every capture, preview, trim and slide command; all recording
        /// callbacks this class handles come from its events, which WireMediaEvents attaches.
        /// </summary>
        private ClientFacade _mediaManager;
        /// <summary>
        /// Set by the after-countdown and recording-completed handlers; ElapsedRecordingTime is the
        /// difference between the two.
        /// </summary>
        private DateTime _recodingStartTime;
        private DateTime _recodingStopTime;

        private ProductFeatureDefinition _productFeatureDefinition = null;
        /// <summary>
        /// Rebuilt each time FreeSkuDefinition is read, so it only holds the object returned by the
        /// latest read.
        /// </summary>
        ProductFeatureDefinition _freeSkuDefinition = null;
        private ISecurityManager _securityManager;
        /// <summary>
        /// Set by the device handlers when a device change arrives during an active, uncancelled
        /// recording; StopRecording then re-enumerates devices and clears the flag. Setting one
        /// flag clears the other, so the latest kind of change wins.
        /// </summary>
        private bool _isDeviceRemoveNotified;
        private bool _isDeviceArriveNotified;

        /// <summary>
        /// Backing state for the trim properties; their setters raise GenerateMediaFrames or
        /// OnMediaTrim only when the value actually changes.
        /// </summary>
        private bool _isMediaReadyToTrim;
        private bool _isTrimming;
        private double _trimStartPoint;
        private double _trimEndPoint;

        private bool _isCurrentlyRecording;

        /// <summary>
        /// Storage and bandwidth limit for the free SKU
        /// </summary>
        private const long StorageLimitBytes = 1024 * 1024 * 1024; // 1GB

        /// <summary>
        /// Maximum video length for the free SKU
        /// </summary>
        private const int MaxVideoLengthSecs = 120;

        /// <summary>
        /// S3 bucket and key prefix for slide downloads; the prefix is also put in front of each
        /// file name to build the key passed to RetrieveMedia.
        /// </summary>
        private const string BucketName = "prinera";
        private const string StorageFolder = @"content/slidesfeature/windows/";

        #endregion

        #region ctor

        public MediaController()
        {
            // All setup happens here, so the media folder exists and facade events are wired as
            // soon as the controller is constructed.
            Initialize();
        }

        #endregion ctor

        #region events

        /// <summary>
        /// Countdown events come from facade callbacks: BeforeRecordingCountDown fires after
        /// IsCurrentlyRecording is set to true, and AfterRecordingCountDown fires after the start
        /// time is captured.
        /// </summary>
        public event EventHandler<EventArgs> BeforeRecordingCountDown;
        public event EventHandler<EventArgs> AfterRecordingCountDown;
        public event EventHandler<EventArgs> RecordingEnded;
        public event EventHandler<EventArgs> RecordingPaused;
        public event EventHandler<EventArgs> RecordingResumed;
        public event EventHandler<EventArgs> RecordingStarted;
        public event EventHandler<EventArgs> RecordingStopped;

        /// <summary>
        /// Raised for facade Callback messages, whose text is parsed as an integer level.
        /// </summary>
        public event EventHandler<AudioLevelChangedEventArgs> ProgressBarPreview;
        public event EventHandler<EventArgs> RecordingSaved;

        public event EventHandler<EventArgs> GenerateMediaFrames;
        public event EventHandler<MediaTrimEventArgs> OnMediaTrim;

        /// <summary>
        /// Besides trimming, PerformSlidesDownload reports its progress through this event, and
        /// metadata sync progress goes through MediaEditProgressBar.
        /// </summary>
        public event EventHandler<MediaEditProgressChangedEventArgs> MediaTrimProgressBar;
        public event EventHandler<MediaEditProgressChangedEventArgs> MediaEditProgressBar;

        public event EventHandler<EventArgs> MediaEditCompleted;
        public event EventHandler<EventArgs> SlidesDownloadCompleted;
        public event EventHandler<EventArgs> SlidesDownloadError;
        public event EventHandler<EventArgs> MediaMetaDataServiceUpdateCompleted;
        public event EventHandler<EventArgs> OnScreenDrawSettingsWindowOpened;

        public event EventHandler<EventArgs> DeviceStateChanged;
        public event EventHandler<WindowInitializeEventArgs> OnScreenDrawWindowRequested;
        public event EventHandler<EventArgs> OnScreenDrawSettingsWindowVisibilityChanged;
        public event EventHandler<EventArgs> OnScreenDrawWinwindowCloseRequested;

        public event EventHandler<EventArgs> OnMediaControlInitialize;
        public event EventHandler<EventArgs> OnMediaControlClose;
        public event EventHandler<WindowInitializeEventArgs> OnMediaEditInitialized;
        public event EventHandler<WindowInitializeEventArgs> OnSelectAreaInitialized;

        #endregion events

        #region properties

        public IMediaPlayerClient MediaPlayerClient
        {
            get { return _mediaPlayerClient; }
        }

        public Prinera.Contracts.Metadata.MediaType CurrentMediaType
        {
            get { return _mediaManager.CurrentMediaType; }
            set { _mediaManager.CurrentMediaType = value; }
        }

        /// <summary>
        /// All five listed media types give MP4; any other value, ActiveWindow included, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Prinera.ClientServerShared.MediaService.MediaTypeFlavor MediaFileExtension(Prinera.Contracts.Metadata.MediaType mediaType)
        {
            switch (mediaType)
            {
                case Prinera.Contracts.Metadata.MediaType.Webcam:
                case Prinera.Contracts.Metadata.MediaType.Screen:
                case Prinera.Contracts.Metadata.MediaType.ScreenWebcam:
                case Prinera.Contracts.Metadata.MediaType.Audio:
                case Prinera.Contracts.Metadata.MediaType.Presentation:
                    return Prinera.ClientServerShared.MediaService.MediaTypeFlavor.MP4;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Stored on the player client rather than in a field, so the facade and this controller
        /// share one output path.
        /// </summary>
        public string CurrentOutputFile
        {
            get { return _mediaPlayerClient.MediaOutputFileName; }
            private set { _mediaPlayerClient.MediaOutputFileName = value; }
        }

        public string MediaFolderPath
        {
            get { return AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"); }
        }

        public string MediaFolderPathForTrim
        {
            // Temp subfolder of the media storage location, named by the localized
            // S_MediaControllerTempDirectoryText value.
            get { return Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), LocalizationManager.GetValue("S_MediaControllerTempDirectoryText")); }
        }

        /// <summary>
        /// The setter also copies the value to UpdateManager.Instance.RecordingInProgress, so both
        /// flags change together whenever the countdown and completion handlers set it.
        /// </summary>
        public bool IsCurrentlyRecording
        {
            get
            {
                return _isCurrentlyRecording;
            }
            set
            {
                _isCurrentlyRecording = value;
                UpdateManager.Instance.RecordingInProgress = value;
            }
        }

        /// <summary>
        /// True after StopRecording or PauseRecording and false after ResumeRecording or a new
        /// start; the device handlers and the Record-failure branch read it to tell a user stop
        /// from an error.
        /// </summary>
        public bool HasRecordingBeenCancelled { get; private set; }
        public bool HasRecordingBeenPaused { get; private set; }
        public bool HasRecordingErroredOut { get; private set; }

        public DateTime RecordingStartTime
        {
            get { return _recodingStartTime; }
        }

        public DateTime RecordingStopTime
        {
            get { return _recodingStopTime; }
        }

        /// <summary>
        /// Only meaningful after a RecordingCompleted that follows an AfterRecordingCountdown; for
        /// example, a start of 10:00:00 and a stop of 10:02:30 give 00:02:30.
        /// </summary>
        public TimeSpan ElapsedRecordingTime
        {
            get { return _recodingStopTime - _recodingStartTime; }
        }

        public string LogFileStoragePath
        {
            get { return _mediaManager.LogFileStoragePath; }
            set { _mediaManager.LogFileStoragePath = value; }
        }

        public bool Force720pResolution
        {
            get { return _mediaManager.Force720pResolution; }
            set { _mediaManager.Force720pResolution = value; }
        }

        public int CameraOutputResolution 
        {
            get { return _mediaManager.CameraOutputResolution; }
            set { _mediaManager.CameraOutputResolution = value; }
        }

        public bool IsMediaRecordingCancelled
        {
            get { return _mediaManager.IsMediaRecordingCancelled; }
            set { _mediaManager.IsMediaRecordingCancelled = value; }
        }

        public bool IsBaselineModeCapture
        {
            get { return _mediaManager.IsBaselineModeCapture; }
            set { _mediaManager.IsBaselineModeCapture = value; }
        }

        public int SelectedVideoIndex { get; set; }

        public int SelectedAudioIndex { get; set; }

        public List<KeyValuePair<int, string>> AudioDevice { get; set; }

        public List<KeyValuePair<int, string>> VideoDevice { get; set; }

        public ProductFeatureDefinition ProductDefinition
        {
            get
            {
                return _productFeatureDefinition;
            }
            set
            {
                _productFeatureDefinition = value;
            }
        }

        /// <summary>
        /// Each read builds a new definition with fixed free-tier values and zero usage, so changes
        /// a caller makes to the returned object do not carry over to the next read.
        /// </summary>
        public ProductFeatureDefinition FreeSkuDefinition
        {
            get
            {
                _freeSkuDefinition = new ProductFeatureDefinition();
                // The same 1,073,741,824-byte constant serves as both the bandwidth and the
                // storage limit.
                _freeSkuDefinition.BandwidthLimit = StorageLimitBytes;
                _freeSkuDefinition.StorageLimit = StorageLimitBytes;
                _freeSkuDefinition.BandwidthUsed = 0;
                _freeSkuDefinition.StorageUsed = 0;
                _freeSkuDefinition.CurrentProductSku = ProductSku.Free;
                _freeSkuDefinition.MaxVideoLengthSecs = MaxVideoLengthSecs;
                _freeSkuDefinition.CameraRecordingQuality = 0;
                _freeSkuDefinition.ScreenRecordingQuality = 0;

                return _freeSkuDefinition;
            }
        }

        public int SelectedScreenNumber { get; set; }

        /// <summary>
        /// Assigning a new value runs StartMediaTrim, which raises GenerateMediaFrames only when
        /// the value has become true; assigning the current value does nothing.
        /// </summary>
        public bool IsMediaReadyToTrim
        {
            get
            {
                return _isMediaReadyToTrim;
            }

            set
            {
                if (_isMediaReadyToTrim != value)
                {
                    _isMediaReadyToTrim = value;
                    StartMediaTrim();
                }
            }
        }

        /// <summary>
        /// Unlike the trim points, a change here raises no event; it is only read when a trim point
        /// change builds a MediaTrimEventArgs.
        /// </summary>
        public bool IsTrimming
        {
            get
            {
                return _isTrimming;
            }

            set
            {
                if (_isTrimming != value)
                {
                    _isTrimming = value;
                }
            }
        }

        /// <summary>
        /// Each change of either trim point raises OnMediaTrim carrying the current trimming flag
        /// and both points.
        /// </summary>
        public double TrimStartPoint
        {
            get
            {
                return _trimStartPoint;
            }

            set
            {
                if (_trimStartPoint != value)
                {
                    _trimStartPoint = value;
                    OnMediaTrimming();
                }
            }
        }

        public double TrimEndPoint
        {
            get
            {
                return _trimEndPoint;
            }

            set
            {
                if (_trimEndPoint != value)
                {
                    _trimEndPoint = value;
                    OnMediaTrimming();
                }
            }
        }

        public bool TrimExistingMedia
        {
            get;
            set;
        }

        public bool IsMediaTrimInTrimWIndow
        {
            get;

            set;
        }

        public bool AddSlidesToMedia
        {
            get;
            set;
        }

        public bool IsMediaTrimInWindowCompleted
        {
            get;
            set;
        }

        public bool IsSlidesFetchCompleted
        {
            get;
            set;
        }

        public bool IsMediaMetaDataFetchCompleted
        {
            get;
            set;
        }

        public bool IsLibraryTabUpdateProgress
        {
            get;
            set;
        }

        #endregion properties

        /// <summary>
        /// Fetched from the helper on every access rather than kept in a field.
        /// </summary>
        private Prinera.ClientServerShared.MediaService.IMediaMetadataService MediaMetadataServiceProxy
        {
            get { return WebServiceProxyHelper.GetMediaMetadataService(); }
        }

        #region public methods

        /// <summary>
        /// Start recording without a specified endpoint - i.e. Automatic size output video
        /// </summary>
        public void StartRecording(RecordingSessionMetadata metadata)
        {
            // Each session gets its own subfolder named by SessionID under the media storage
            // location; the subfolder is created if it is missing.
            string mediaFolder = Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), metadata.SessionID);


            if (!Directory.Exists(mediaFolder))
            {
                Directory.CreateDirectory(mediaFolder);
            }

            string mp4Extension = LocalizationManager.GetValue("S_MP4ExtensionText");

            // The output file is named after the first recording's ID, so metadata.Recordings must
            // not be empty, or First throws InvalidOperationException.
            this.CurrentOutputFile = Path.Combine(mediaFolder, metadata.Recordings.First().ID + mp4Extension);
            // Clearing both points means a full-screen capture on the selected screen, as opposed
            // to SelectAreaToRecord, which sets them.
            _mediaManager.StartPoint = null;
            _mediaManager.EndPoint = null;
            _mediaManager.SelectedScreen = this.SelectedScreenNumber;

            // Calls the private StartRecording overload, which sends the Record command using the
            // output file and capture area set above.
            this.StartRecording();
        }

        /// <summary>
        /// Media Controller Stop Recording
        /// </summary>
        public void StopRecording(bool waitForCompletion)
        {
            // Set Recording Cancel as true when
            // user clicks close button when recording/paused
            this.HasRecordingBeenCancelled = true;
            // Recordings run by a RecordingControllerViewModel stop on this event and raise
            // RecordingEnded once their devices are cancelled.
            this.OnRecordingStopped();
            // The cancelled flag and RecordingStopped are set and raised before Stop is sent, so
            // listeners see the stop as user-initiated even while the facade is still finishing.
            _mediaManager.ExecuteMediaCommand(MediaPlayerMode.Stop);
            _mediaManager.RemoveRectangle();
            // This will allow us to stop the media recording before
            // html recording.
            if (waitForCompletion)
            {
                // Waits at most 1000 ms for the facade to signal that it has stopped; if the wait
                // times out, execution continues anyway, and without a signaler there is no wait
                // at all.
                if (_mediaManager.StopRecordingSignaler != null)
                {
                    _mediaManager.StopRecordingSignaler.WaitOne(1000);
                }
            }

            // Device removals deferred during recording are handled here: the lists are re-read
            // and the first audio and video devices are selected, or -1 when a list is empty.
            if (_isDeviceRemoveNotified)
            {
                EnumerateDevice();
                if (this.AudioDevice.Count > 0)
                {
                    SelectedAudioIndex = 0;
                }
                else
                {
                    SelectedAudioIndex = -1;
                }

                if (this.VideoDevice.Count > 0)
                {
                    SelectedVideoIndex = 0;
                }
                else
                {
                    SelectedVideoIndex = -1;
                }

                _isDeviceRemoveNotified = false;
            }

            // A deferred arrival only re-reads the lists and keeps the current selected indexes.
            if (_isDeviceArriveNotified)
            {
                EnumerateDevice();
                _isDeviceArriveNotified = false;
            }
        }

        /// <summary>
        /// Pause the recording
        /// </summary>
        public void PauseRecording()
        {
            // Pause also sets the cancelled flag, so while paused the device handlers re-enumerate
            // devices at once instead of deferring, and a Record failure is logged as a
            // cancellation.
            this.HasRecordingBeenPaused = true;
            // Set Recording Cancel as true since
            // user clicks on Pause
            this.HasRecordingBeenCancelled = true;
            _mediaManager.ExecuteMediaCommand(MediaPlayerMode.Pause);
            this.OnRecordingPaused();
        }

        /// <summary>
        /// Resume the recording
        /// </summary>
        public void ResumeRecording()
        {
            // Both flags are cleared before Resume is sent, so device changes during the resumed
            // recording are deferred again.
            this.HasRecordingBeenPaused = false;
            this.HasRecordingBeenCancelled = false;
            _mediaManager.ExecuteMediaCommand(MediaPlayerMode.Resume);
            this.OnRecordingResumed();
        }

        /// <summary>
        /// Start recording a user-selected portion of the screen
        /// </summary>
        public void SelectAreaToRecord(RecordingSessionMetadata metadata, Point StartPoint, Point EndPoint)
        {
            string mediaFolder = Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), metadata.SessionID);

            if (!Directory.Exists(mediaFolder))
            {
                Directory.CreateDirectory(mediaFolder);
            }

            string mp4Extension = LocalizationManager.GetValue("S_MP4ExtensionText");

            this.CurrentOutputFile = Path.Combine(mediaFolder, metadata.Recordings.First().ID + mp4Extension);
            // Both corners are handed to the facade, which draws the area rectangle and limits
            // capture to it; the error handler and StopRecording remove that rectangle again.
            _mediaManager.StartPoint = StartPoint;
            _mediaManager.EndPoint = EndPoint;
            _mediaManager.SelectedScreen = this.SelectedScreenNumber;

            // The rectangle is drawn before the Record command is sent.
            _mediaManager.DrawRectangle();

            this.StartRecording();
        }

        public List<KeyValuePair<int, string>> EnumerateAudioDevices()
        {
            return null;
        }

        public List<KeyValuePair<int, string>> EnumerateVideoDevices()
        {
            return null;
        }

        /// <summary>
        /// Start the capture of the web cam preview
        /// </summary>
        public void StartWebCamPreview()
        {
            // The selected video index is copied to the facade each time before the preview starts
            // or stops, so the latest selection is used.
            _mediaManager.SelectedVideoDevice = this.SelectedVideoIndex;
            _mediaManager.StartWebCamPreview();
        }

        /// <summary>
        /// Stop the capture of the web cam preview
        /// </summary>
        public void StopWebCamPreview()
        {
            _mediaManager.SelectedVideoDevice = this.SelectedVideoIndex;
            _mediaManager.StopWebCamPreview();
        }


        /// <summary>
        /// Toggle visibility of the webcam window
        /// </summary>
        /// <param name="isVisible"></param>
        public void ToggleWebCamPreview(bool isVisible)
        {
            _mediaManager.ToggleWebCamPreview(isVisible);
        }
      
        /// <summary>
        /// Changes the camera resolution.
        /// </summary>
        public void ChangeCameraResolution()
        {
            _mediaManager.ChangeCameraResolution();
        }
        
        /// <summary>
        /// Starts capturing audio.
        /// </summary>
        public void StartVoiceRecording()
        {
            _mediaManager.StartVoiceRecording();
        }

        /// <summary>
        /// Stops capturing audio.
        /// </summary>
        public void StopVoiceRecording()
        {
            _mediaManager.StopVoiceRecording();
        }

        /// <summary>
        /// Get Duration of the media before recording stop
        /// </summary>
        /// <returns>recorded duration</returns>
        public double RecordedMediaDuration()
        {
            return _mediaManager.GetRecordedMediaDuration();
        }

        /// <summary>
        /// Gets the duration of the media.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        public double GetMediaDuration(string fileName, bool isChop)
        {
            return _mediaManager.GetMediaDuration(fileName, isChop);
        }

        /// <summary>
        /// Delete media files on cancel.
        /// </summary>
        public void DeleteMediaFilesOnCancel()
        {
            _mediaManager.DeleteMediaFilesOnCancel();
        }

        /// <summary>
        /// Releases the AVS log file handle.
        /// </summary>
        public void ReleaseAVSLogFileHandle()
        {
            _mediaManager.ReleaseAVSLogFileHandle();
        }

        /// <summary>
        /// Media trimming proceses.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="chopTimeStamps">The chop time stamps.</param>
        /// <param name="numberOfChopTimeStamps">The number of chop time stamps.</param>
        public void TrimmedMediaProcessStart(string fileName, int[] chopTimeStamps, int numberOfChopTimeStamps)
        {
            _mediaManager.MediaTrimProcessStart(fileName, chopTimeStamps, numberOfChopTimeStamps);
        }

        /// <summary>
        /// Media trim proceess stop.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public void TrimmedMediaProcessStop(string fileName)
        {
            _mediaManager.MediaTrimProcessStop(fileName);
        }

        /// <summary>
        /// Media add title slide process.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="buffer">The slide buffer.</param>
        public void StartMediaTitleSlideProcess(string fileName, byte[] buffer)
        {
            // A title slide passes only the start buffer and a credit slide passes only the end
            // buffer; MediaAddSlideProcessStart can pass both in one call.
            _mediaManager.MediaAddSlideProcessStart(fileName, buffer, null);
        }

        public void StartMediaCreditSlideProcess(string fileName, byte[] buffer)
        {
            _mediaManager.MediaAddSlideProcessStart(fileName, null, buffer);            
        }

        public void MediaAddSlideProcessStart(string fileName, byte[] startBuffer, byte[] endBuffer)
        {
            _mediaManager.MediaAddSlideProcessStart(fileName, startBuffer, endBuffer);
        }

        /// <summary>
        /// Media add slide processess stop
        /// </summary>
        public void MediaAddSlideProcessStop()
        {
            _mediaManager.MediaAddSlideProcessStop();
        }

        /// <summary>
        /// Gets the desktop access.
        /// </summary>
        /// <param name="hwnd">The HWND.</param>
        /// <param name="clickThrough">if set to <c>true</c> [click through].</param>
        public void GetDesktopAccess(IntPtr hwnd, bool clickThrough)
        {
            _mediaManager.GetDesktopAccess(hwnd, clickThrough);
        }

        /// <summary>
        /// Delete Temp Media Files generated during Media trimming
        /// </summary>
        public void DeleteTempMediaFilesOnTrim()
        {
            try
            {
                // Two passes: files directly in the media folder whose names contain the localized
                // S_MediaControllerDeletedText are deleted, then the temp folder is removed
                // recursively. Any exception is logged and nothing is rethrown.
                var dir = new DirectoryInfo(MediaFolderPath);
                FileInfo[] fileInfos = dir.GetFiles("*.*");
                if (fileInfos != null && fileInfos.Length != 0)
                {
                    foreach (var fileInfo in fileInfos)
                    {
                        // Matching is a plain substring test on the file name, so the marker can
                        // appear anywhere in the name.
                        if (fileInfo.Name.Contains(LocalizationManager.GetValue("S_MediaControllerDeletedText")))
                        {
                            var fSecurity = fileInfo.GetAccessControl(AccessControlSections.Access);
                            fileInfo.Delete();
                        }
                    }
                }

                string tempFolderName = LocalizationManager.GetValue("S_TempFolderName");
                // The temp folder path comes from the controller instance held by
                // MainViewModel.Current, not from this instance.
                var tempDirectory = Path.Combine(MainViewModel.Current.MediaControllerInstance.MediaFolderPath, tempFolderName);
                if (Directory.Exists(tempDirectory))
                {
                   DeleteDirectory(tempDirectory);
                }
            }
            catch (System.Exception ex)
            {
                AppComposer.Resolve<ILogger>().Log(ex.Message);
            }
        }

        /// <summary>
        /// Deletes the directory.
        /// </summary>
        /// <param name="targetDir">The target dir.</param>
        public void DeleteDirectory(string targetDir)
        {
            // Recursive delete that swallows errors. Files are listed before the try, so if a
            // nested call cannot list its folder, the exception surfaces in the caller's try and
            // is swallowed there, which ends the caller's loop.
            string[] files = Directory.GetFiles(targetDir);
            string[] dirs = Directory.GetDirectories(targetDir);

            try
            {
                foreach (string file in files)
                {
                    // Resetting attributes to Normal clears read-only and similar flags that would
                    // stop the delete.
                    File.SetAttributes(file, FileAttributes.Normal);
                    if (File.Exists(file))
                    {
                        // If the file is open, below command will throw exception.
                        try
                        {
                            File.Delete(file);
                        }
                        catch (System.Exception)
                        {
                            // Catch the error.
                        }
                    }
                    // Catch System.UnauthorizedAccessException.
                    FileInfo fileinfo = new FileInfo(file);
                    // A second delete attempt through FileInfo, run only if the file still exists
                    // after the first; failures of either attempt are ignored.
                    if (fileinfo.Exists)
                    {
                        try
                        {
                            fileinfo.Delete();
                        }
                        catch (System.Exception)
                        {
                            // Catch the error.
                        }
                    }
                }

                // Subfolders are emptied and removed before the final Directory.Delete call, which
                // is non-recursive and needs the folder to be empty.
                foreach (string dir in dirs)
                {
                    DeleteDirectory(dir);
                }

                // If any file is still locked, this delete throws and the folder is left in place
                // without any error being reported.
                Directory.Delete(targetDir, false);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Perform download of slides from S3.
        /// </summary>
        public void PerformSlidesDownload()
        {
            ConnectionStatus.AvailabilityChanged += this.OnNetworkAvailabilityChanged;

            try
            {
                // Lists every object under StorageFolder and makes sure each one exists locally
                // under the user working directory's slides folder with a matching MD5.
                var amazonS3Processor = new AmazonS3Storage(BucketName);
                IList<MediaStorageFileInfo> mediaList = amazonS3Processor.ListFolderContents(StorageFolder);

                string slidesFolder = LocalizationManager.GetValue("S_SlidesFolderName");
                string outputDir = Path.Combine(AppSettings.Instance.UserWorkingDirectory, slidesFolder);
                double progress = 0;
                // Each file adds an equal share of 100; for example, 4 files add 25 each. With no
                // files, the share is a double divided by zero, the loop never runs, and only the
                // final 100 report is sent.
                double incrementProgress = Convert.ToDouble(100) / Convert.ToDouble(mediaList.Count());

                foreach (MediaStorageFileInfo mediaInfo in mediaList)
                {
                    string expectedMD5Hash = mediaInfo.Md5Hash;
                    string backwardSlash = LocalizationManager.GetValue("S_BackwardSlashText");
                    // The file name is everything after the last localized separator; if the
                    // separator is absent, LastIndexOf gives -1, the index becomes 0 and the whole
                    // path is used.
                    int index = mediaInfo.MediaFilePathOrUri.LastIndexOf(backwardSlash) + 1;
                    string fileName = mediaInfo.MediaFilePathOrUri.Substring(index, mediaInfo.MediaFilePathOrUri.Length - index);
                    string filePath = StorageFolder + fileName;
                    var clientIO = new ClientFileMediaIO(Guid.NewGuid());

                    try
                    {
                        // A missing file is downloaded and then checked; a file whose hash does
                        // not match is deleted and not downloaded again in this pass.
                        if (!File.Exists(Path.Combine(outputDir, fileName)))
                        {
                            clientIO.DownloadMediaFile(Path.Combine(outputDir, fileName), amazonS3Processor.RetrieveMedia(filePath));
                            var fileMatch = CheckMD5Hash(mediaInfo, Path.Combine(outputDir, fileName));
                            if (!fileMatch)
                            {
                                File.Delete(Path.Combine(outputDir, fileName));
                            }
                        }
                        else
                        {
                            // An existing file is checked first and is downloaded again only when
                            // its hash does not match; the new download is not checked.
                            var fileMatch = CheckMD5Hash(mediaInfo, Path.Combine(outputDir, fileName));
                            if (!fileMatch)
                            {
                                File.Delete(Path.Combine(outputDir, fileName));
                                clientIO.DownloadMediaFile(Path.Combine(outputDir, fileName), amazonS3Processor.RetrieveMedia(filePath));
                            }
                        }
                    }
                    catch
                    {
                        // ignored
                    }

                    // Progress is reported after each file whether or not its download succeeded,
                    // because per-file errors are ignored above.
                    progress += incrementProgress;
                    this.OnSlideDownloadProgress(progress);
                }
                // The closing 100 report unsubscribes the network handler and raises
                // SlidesDownloadCompleted.
                this.OnSlideDownloadProgress(100);
            }
            catch (System.Exception ex)
            {
                // Only errors outside the per-file block reach here, for example a failure listing
                // the bucket; they raise SlidesDownloadError and are logged.
                if (SlidesDownloadError != null)
                {
                    SlidesDownloadError(this, new EventArgs());
                }
                AppComposer.Resolve<ILogger>().Log(ex.Message);
            }
            finally
            {
                // The network handler is removed in every case; it may also have removed itself
                // already after its first availability change.
                ConnectionStatus.AvailabilityChanged -= this.OnNetworkAvailabilityChanged;
            }
        }

        public void UpdateMediaMetaDataFromServer(ILibrarySync syncInterface, FileInfo[] localSessions)
        {
            // Shares the network handler with the slide download, so losing connectivity during a
            // sync raises SlidesDownloadError.
            ConnectionStatus.AvailabilityChanged += this.OnNetworkAvailabilityChanged;

            try
            {
                string mediaFolder = AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION");

                //reset library tab progress bar settings
                this.IsLibraryTabUpdateProgress = false;
                if (this.MediaMetaDataServiceUpdateCompleted != null)
                {
                    this.MediaMetaDataServiceUpdateCompleted(this, new EventArgs());
                }

                // The server sync is skipped only when Authentication_Type is "Open" and the
                // deployment's partner is the one named here; in every other case it runs.
                if (!((AppSettings.Instance["Authentication_Type"]).ToString() == "Open" && new DeploymentSettings().Partner == PartnerNames.Callabex))
                {
                    // Session IDs are the local file names without extension; SyncItems gets a
                    // loader and a saver for the matching XML file in the media folder, plus a
                    // progress callback.
                    syncInterface.SyncItems(localSessions.Select(x => Path.GetFileNameWithoutExtension(x.Name)).ToArray(), id => RecordingSessionMetadata.LoadFromFile<RecordingSessionMetadata>(Path.Combine(mediaFolder, id + ".xml")), m => RecordingSessionMetadata.SaveToFile(m, Path.Combine(mediaFolder, m.SessionID + ".xml")), p => this.OnMediaMetaDataUpdateProgressChanged(p));
                }

                // Marks the fetch complete even when the sync was skipped; the 100 report then
                // raises MediaEditCompleted before the launch view opens on tab 1.
                this.IsMediaMetaDataFetchCompleted = true;
                this.OnMediaMetaDataUpdateProgressChanged(100);

                LaunchViewModel.AutoTabSelectedProperty = 1;
                MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView, null);
            }
            catch (System.Exception ex)
            {
                // On failure the flag is cleared, an error notification is shown, and
                // MediaEditCompleted is still raised so that listeners waiting for completion are
                // released.
                this.IsMediaMetaDataFetchCompleted = false;
                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error, LocalizationManager.GetValue("S_Cancel"), LocalizationManager.GetValue("S_ServerErrorUpdatingMetadata"), 0);
                if (this.MediaEditCompleted != null)
                {
                    this.MediaEditCompleted(this, new EventArgs());
                }
                AppComposer.Resolve<ILogger>().Log(ex.Message);
            }
            finally
            {
                ConnectionStatus.AvailabilityChanged -= this.OnNetworkAvailabilityChanged;
            }
        }

        /// <summary>
        /// Save Media Metadata
        /// </summary>
        /// <param name="mediaMetadata"></param>
        public void SaveMediaMetadata(RecordingSessionMetadata mediaMetadata)
        {
            // Stamps the modification time, creates ClientData if it is missing, and fills empty
            // RelativePath values with SessionID\ID.mp4 before saving the XML next to the session
            // folder.
            mediaMetadata.LastModified = DateTime.Now;
            var recordings = mediaMetadata.Recordings.Where(recordingSessionMedia => string.IsNullOrEmpty(recordingSessionMedia.RelativePath))
    .ToList();
            if (mediaMetadata.ClientData == null)
            {
                mediaMetadata.ClientData = new RecordingSessionClientMetaData();
            }
            foreach (var recording in recordings)
            {
                // Only recordings without a path are changed; existing relative paths are kept as
                // they are.
                recording.RelativePath = Path.Combine(mediaMetadata.SessionID, recording.ID + ".mp4");
            }
            // The metadata is written to SessionID.xml directly in the media storage folder,
            // alongside the session subfolder.
            RecordingSessionMetadata.SaveToFile(mediaMetadata, Path.Combine(MediaFolderPath, mediaMetadata.SessionID + ".xml"));
        }

        public void UpdateMediaMetadata(RecordingSessionMetadata mediaMetadata)
        {
            // Unlike SaveMediaMetadata, this joins the path by plain concatenation and changes
            // nothing in the metadata, so any separator must already end MediaFolderPath.
            RecordingSessionMetadata.SaveToFile(
                mediaMetadata,
                this.MediaFolderPath + mediaMetadata.SessionID + LocalizationManager.GetValue("S_ExtensionXmlText"));
        }

        public void RegisterDeviceNotification()
        {
        }

        public void UnRegisterDevices()
        {
        }

        public void InitializeMediaControl()
        {
            if (this.OnMediaControlInitialize != null)
            {
                this.OnMediaControlInitialize(this, new EventArgs());
            }
        }

        public void GetMediaHeightWidth()
        {
            if (this.OnMediaControlClose != null)
            {
                this.OnMediaControlClose(this, new EventArgs());
            }
        }

        public void GetMediaDimensions(string filePath, ref uint width, ref uint height)
        {
            _mediaManager.GetMediaDimensions(filePath, ref width, ref height);
        }

        public void GetMediaGenerateThumbNailSeries(string filePath, uint width, uint height, int numberofThumbnails)
        {
            _mediaManager.GetMediaGenerateThumbNailSeries(filePath, width, height, numberofThumbnails);
        }

        public void ShowSelectAreaMaskedWindow(ScreenAreaCaptureViewModel screenAreaCaptureViewModel)
        {
            if (this.OnSelectAreaInitialized != null)
            {
                this.OnSelectAreaInitialized(this, new WindowInitializeEventArgs(screenAreaCaptureViewModel));
            }
        }

        /// <summary>
        /// Maps client media types to service types; any value not listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static MediaServiceMediaType ConvertMediaType(MediaType clientMediaType)
        {
            switch (clientMediaType)
            {
                case MediaType.Webcam:
                    return MediaServiceMediaType.WebCamWithAudio;
                case MediaType.Audio:
                    return MediaServiceMediaType.Audio;
                case MediaType.Presentation:
                    return MediaServiceMediaType.Presentation;
                case MediaType.Screen:
                    return MediaServiceMediaType.Screen;
                case MediaType.ScreenWebcam:
                    // ActiveWindow and Presentation both map to Presentation. The reverse mapping
                    // returns Presentation for it and has no case for ActiveWindow.
                    return MediaServiceMediaType.ScreenAndWebCamWithAudio;
                case MediaType.ActiveWindow:
                    return MediaServiceMediaType.Presentation;
                default:
                    throw new ArgumentOutOfRangeException("clientMediaType");
            }
        }

        /// <summary>
        /// Inverse for the five server types; any other server value throws
        /// ArgumentOutOfRangeException naming the parameter.
        /// </summary>
        public static MediaType ConvertMediaTypeFromServer(MediaServiceMediaType serverMediaType)
        {
            switch (serverMediaType)
            {
                case MediaServiceMediaType.WebCamWithAudio:
                    return MediaType.Webcam;
                case MediaServiceMediaType.Audio:
                    return MediaType.Audio;
                case MediaServiceMediaType.Presentation:
                    return MediaType.Presentation;
                case MediaServiceMediaType.Screen:
                    return MediaType.Screen;
                case MediaServiceMediaType.ScreenAndWebCamWithAudio:
                    return MediaType.ScreenWebcam;
                default:
                    throw new ArgumentOutOfRangeException("serverMediaType");
            }
        }

        #endregion

        #region private methods

        private void Initialize()
        {
            // The media folder is created first; the facade must exist before LogFileStoragePath
            // is set and events are wired, since both go through _mediaManager.
            if (!Directory.Exists(MediaFolderPath))
            {
                Directory.CreateDirectory(MediaFolderPath);
            }
            _mediaPlayerClient = AppComposer.Resolve<IMediaPlayerClient>();
            // The facade wraps the same player client stored in _mediaPlayerClient, so changes
            // made through either one are visible to the other.
            _mediaManager = new ClientFacade(_mediaPlayerClient);
            LogFileStoragePath = AppComposer.Resolve<ILogger>().LogFolderPath;
            WireMediaEvents();
        }

        private void WireMediaEvents()
        {
            _mediaManager.RecordingCompleted += OnMediaManagerRecordingCompleted;
            _mediaManager.BeforeRecordingCountdown += OnMediaManagerBeforeRecordingCountdown;
            _mediaManager.AfterRecordingCountdown += OnMediaManagerAfterRecordingCountdown;
            _mediaManager.OnInformationMessage += OnMediaManagerInformationMessage;
            // The facade's RecordingStopped goes to the private handler that sends diagnostics,
            // not to the public RecordingStopped event.
            _mediaManager.RecordingStopped += OnRecordingStopped;

            //Wire system suspend events to 
            //trap device remove while suspending in midway of recording.
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
        }

        private void UnwireMediaEvents()
        {
            _mediaManager.BeforeRecordingCountdown -= OnMediaManagerBeforeRecordingCountdown;
            _mediaManager.AfterRecordingCountdown -= OnMediaManagerAfterRecordingCountdown;
            _mediaManager.RecordingCompleted -= OnMediaManagerRecordingCompleted;
            _mediaManager.OnInformationMessage -= OnMediaManagerInformationMessage;
            _mediaManager.RecordingStopped -= OnRecordingStopped;

            SystemEvents.PowerModeChanged -= OnPowerModeChanged;
        }


        /// <summary>
        /// SystemEvents.PowerModeChanged is a static event, so this subscription keeps the
        /// controller reachable until UnwireMediaEvents removes it. On suspend during a recording,
        /// it stops and waits for the facade.
        /// </summary>
        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Suspend)
            {
                if (this.IsCurrentlyRecording)
                {
                    this.StopRecording(true);
                }
            }
        }

        /// <summary>
        /// Start Media Recording
        /// </summary>
        private void StartRecording()
        {
            AppComposer.Resolve<ILogger>().Log("StartRecording: Recording starting");

            // Any capture type other than Presentation needs a webcam preview player, so a
            // different preview player is replaced before recording.
            if (_mediaManager.CurrentMediaType != MediaType.Presentation)
            {
                if (!(_mediaManager.MediaPlayerClient.PreviewPlayer is CoreMediaPlayer.WebCamPreviewPlayer))
                {
                    _mediaManager.MediaPlayerClient.PreviewPlayer = new CoreMediaPlayer.WebCamPreviewPlayer();
                }
            }
            // Set this value as false while Start Recording button is clicked
            this.HasRecordingBeenCancelled = false;
            this.HasRecordingErroredOut = false;
            _mediaManager.CurrentMediaType = this.CurrentMediaType;
            _mediaPlayerClient.MediaOutputFileName = this.CurrentOutputFile;
            // Device indexes are read from the controller instance that MainViewModel.Current
            // holds rather than from this object's own properties.
            _mediaManager.SelectedVideoDevice = MainViewModel.Current.MediaControllerInstance.SelectedVideoIndex;
            _mediaManager.SelectedAudioDevice = MainViewModel.Current.MediaControllerInstance.SelectedAudioIndex;

            // Only webcam-overlay captures check the camera; a non-zero status cancels the start
            // and sends the user back to the area-capture view or the launch view.
            if (_mediaManager.CurrentMediaType == MediaType.Presentation || _mediaManager.CurrentMediaType == MediaType.ScreenWebcam)
            {
                //check devices status for records w/ webcam overlay. 
                Int32 camDeviceStatus = _mediaManager.CheckDeviceStatusForWebCam();

                //if there is device failure, navigate to corresponding media controller.
                if (camDeviceStatus != 0)
                {
                    if (_mediaManager.CurrentMediaType == MediaType.ScreenWebcam)
                    {
                        _mediaManager.RemoveRectangle();
                        MainViewModel.Current.NavigateToView((int)ViewNavigationId.ScreenAreaCaptureView);
                    }
                    else if (_mediaManager.CurrentMediaType == MediaType.Presentation)
                    {
                        MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView);
                    }

                    return;
                }
            }

            // If Record fails, the cancelled flag decides the outcome: a user-cancelled start is
            // only logged, while any other failure marks the recording as errored and returns to
            // the launch view.
            if (!_mediaManager.ExecuteMediaCommand(MediaPlayerMode.Record))
            {
                // set the flag to show that recording errored out
                if (!this.HasRecordingBeenCancelled)
                {
                    this.HasRecordingErroredOut = true;
                    MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView);
                    AppComposer.Resolve<ILogger>().Log("StartRecording: Error recording. ExecuteMediaCommand failed");

                }
                else
                {
                    AppComposer.Resolve<ILogger>().Log("StartRecording: Recording was cancelled");

                }
            }
        }

        /// <summary>
        /// During an active, uncancelled recording, a removal stops the recording only if the
        /// facade confirms that the removed device was one in use; otherwise the devices are
        /// re-enumerated at once and DeviceStateChanged is raised.
        /// </summary>
        private void OnDeviceRemoveNotified(object sender, DeviceNotificationEventArgs deviceArgs)
        {
            if (deviceArgs != null)
            {
                AppComposer.Resolve<ILogger>().Log("Device Removed");
                // Pausing sets the cancelled flag, so a paused recording takes the else branch.
                if ((this.IsCurrentlyRecording || this.HasRecordingBeenPaused) && !this.HasRecordingBeenCancelled)
                {
                    this._isDeviceRemoveNotified = true;
                    this._isDeviceArriveNotified = false;
                    // The raw notification parameters are passed on so the facade can check
                    // whether a device in use was removed.
                    var isDeviceRemoveNotified = _mediaManager.CheckIfDevicesWereRemoved(deviceArgs.LParam, deviceArgs.WParam);
                    if (isDeviceRemoveNotified)
                    {
                        this.StopRecording(true);
                        MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView);
                        AppComposer.Resolve<IMainViewModel>().ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error, LocalizationManager.GetValue("S_DeviceNotFound"), LocalizationManager.GetValue("S_DeviceNotFoundMessage"), 0);
                    }
                }
                else
                {
                    // Outside recording, the first device of each kind is selected, or -1 when
                    // that list is empty.
                    EnumerateDevice();

                    if (this.AudioDevice.Count > 0)
                    {
                        SelectedAudioIndex = 0;
                    }
                    else
                    {
                        SelectedAudioIndex = -1;
                    }

                    if (this.VideoDevice.Count > 0)
                    {
                        SelectedVideoIndex = 0;
                    }
                    else
                    {
                        SelectedVideoIndex = -1;
                    }
                    DeviceStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Arrivals never stop a recording; during one they are only recorded for StopRecording to
        /// handle.
        /// </summary>
        private void OnDeviceArrivedNotified(object sender, DeviceNotificationEventArgs deviceArgs)
        {
            if (deviceArgs != null)
            {
                AppComposer.Resolve<ILogger>().Log("New Device Arrived");
                if ((this.IsCurrentlyRecording || this.HasRecordingBeenPaused) && !this.HasRecordingBeenCancelled)
                {
                    this._isDeviceArriveNotified = true;
                    this._isDeviceRemoveNotified = false;
                }
                else
                {
                    EnumerateDevice();
                    DeviceStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Both lists come from the Enumerate methods, and the index logic after each call reads
        /// their Count.
        /// </summary>
        private void EnumerateDevice()
        {
            // populate the devices in the UI
            this.AudioDevice = this.EnumerateAudioDevices();
            this.VideoDevice = this.EnumerateVideoDevices();
        }

        /// <summary>
        /// Frames are requested only when the trim flag has just become true.
        /// </summary>
        private void StartMediaTrim()
        {
            if (this.IsMediaReadyToTrim)
            {
                if (this.GenerateMediaFrames != null)
                {
                    this.GenerateMediaFrames(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The event carries copies of the three backing fields as they are at the moment it is
        /// raised.
        /// </summary>
        private void OnMediaTrimming()
        {
            if (this.OnMediaTrim != null)
            {
                this.OnMediaTrim(this, new MediaTrimEventArgs(this._isTrimming, this._trimStartPoint, this._trimEndPoint));
            }
        }

        protected void OnBeforeRecordingCountDown()
        {
            if (BeforeRecordingCountDown != null)
            {
                BeforeRecordingCountDown(this, EventArgs.Empty);
            }
        }

        protected void OnAfterEecordingCountDown()
        {
            if (AfterRecordingCountDown != null)
            {
                AfterRecordingCountDown(this, EventArgs.Empty);
            }
        }

        protected void OnRecordingPaused()
        {
            if (RecordingPaused != null)
            {
                RecordingPaused(this, EventArgs.Empty);
            }
        }

        protected void OnRecordingResumed()
        {
            if (RecordingResumed != null)
            {
                RecordingResumed(this, EventArgs.Empty);
            }
        }

        public void OnRecordingEnded()
        {
            if (RecordingEnded != null)
            {
                RecordingEnded(this, EventArgs.Empty);
            }
        }

        protected void OnRecordingStopped()
        {
            if (RecordingStopped != null)
            {
                RecordingStopped(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// The flag is set before the countdown begins, so code checking IsCurrentlyRecording sees
        /// true during the countdown.
        /// </summary>
        private void OnMediaManagerBeforeRecordingCountdown(object sender, CancelEventArgs e)
        {
            //'True' until RecordingComplete says otherwise (this allows to check even outside of recording process)
            this.IsCurrentlyRecording = true;
            this.OnBeforeRecordingCountDown();
        }

        private void OnMediaManagerAfterRecordingCountdown(object sender, EventArgs e)
        {
            //capture recordingStartTime; this should be as accurate as possible.
            this._recodingStartTime = DateTime.Now;
            this.OnAfterEecordingCountDown();
        }

        /// <summary>
        /// Also called directly with null arguments by the error branch of the information-message
        /// handler, so it must not read sender or e.
        /// </summary>
        private void OnMediaManagerRecordingCompleted(object sender, RecordingCompletedEventArgs e)
        {
            //capture recording stopped time; this gets compared to the image timestamps
            this._recodingStopTime = DateTime.Now;
            this.IsCurrentlyRecording = false;
            this.OnRecordingEnded();
        }

        /// <summary>
        /// Acts only when the message carries an exception; it then sends a crash report and the
        /// product log under one new IssueId, each with its own new authorization token.
        /// </summary>
        private void OnRecordingStopped(object sender, InformationMessageEventArgs e)
        {
            if (e.InfoMessage.ExceptionObject != null)
            {
                try
                {
                    // The logger is uninitialized and the log handle released before the log
                    // report is gathered, and the logger is reinitialized before anything is sent.
                    // Only WebException is caught; any other exception propagates.
                    AppComposer.Resolve<ILogger>().UnInitialize();
                    ReleaseAVSLogFileHandle();
                    ClientDiagService.LogReportData logReportData = DiagnosticServiceHelper.GetLogReportData(AppComposer.Resolve<Prinera.Logger.IDiagnosticLogger>());
                    AppComposer.Resolve<ILogger>().Initialize(AppSettings.Instance.UserWorkingDirectory);
                    ISecurityManager securityManager = AppComposer.Resolve<ISecurityManager>();

                    ClientDiagService.IClientDiagnosticServiceProxyREST diagnosticService = WebServiceProxyHelper.GetClientDiagnosticsServiceProxy();
                    diagnosticService.IssueId = Guid.NewGuid();

                    ClientDiagService.CrashReportData crashReportData = DiagnosticServiceHelper.GetCrashReportData(e.InfoMessage.ExceptionObject);
                    crashReportData.AuthorizationToken = securityManager.PrepareAuthorizationToken();
                    diagnosticService.SendCrashReport(crashReportData);

                    logReportData.AuthorizationToken = securityManager.PrepareAuthorizationToken();
                    diagnosticService.SendProductLog(logReportData);
                }
                catch (System.Net.WebException)
                {
                }
            }
        }

        private void OnMediaManagerInformationMessage(object sender, InformationMessageEventArgs e)
        {
            // Callback and RecordingTime messages are not logged here.
            if ((e.InfoMessage.MessageType != InformationMessageType.Callback) && (e.InfoMessage.MessageType != InformationMessageType.RecordingTime))
            {
                AppComposer.Resolve<ILogger>().Log("OnMediaManagerInformationMessage (" + e.InfoMessage.MessageType + ") " + e.InfoMessage.Message);

            }
            // Errors mark the recording as errored, remove any area rectangle and run the
            // completion handler before the notification is shown.
            if (e.InfoMessage.MessageType == InformationMessageType.Error)
            {
                HasRecordingErroredOut = true;
                if (_mediaManager.StartPoint.HasValue || _mediaManager.EndPoint.HasValue)
                {
                    _mediaManager.RemoveRectangle();
                }

                //call the OnMediaManagerRecordingCompleted method in order to update Recording Complete in the UI
                OnMediaManagerRecordingCompleted(null, null);
                string errorInfo = e.InfoMessage.ExceptionObject != null ? e.InfoMessage.ExceptionObject.Message : string.Empty;
                UserInteractionEventArg.ModelessNotificationType messageType = e.InfoMessage.MessageType == InformationMessageType.Error
                                                                                ? UserInteractionEventArg.ModelessNotificationType.Error
                                                                                : UserInteractionEventArg.ModelessNotificationType.Warning;
                // The completion handler above has already cleared IsCurrentlyRecording, so in
                // this branch the title comes from S_GeneralErrorTitle.
                AppComposer.Resolve<IMainViewModel>().ShowModelessNotification(messageType, IsCurrentlyRecording ? LocalizationManager.GetValue("S_ErrorRecording") : LocalizationManager.GetValue("S_GeneralErrorTitle"), e.InfoMessage.Message + LocalizationManager.GetValue("S_FullStopText") + LocalizationManager.GetValue("S_SpaceText") + errorInfo, 0);
            }
            else if (e.InfoMessage.MessageType == InformationMessageType.Warning)
            {
                string errorInfo = e.InfoMessage.ExceptionObject != null ? e.InfoMessage.ExceptionObject.Message : string.Empty;
                UserInteractionEventArg.ModelessNotificationType messageType = e.InfoMessage.MessageType == InformationMessageType.Warning
                                                                                ? UserInteractionEventArg.ModelessNotificationType.Warning
                                                                                : UserInteractionEventArg.ModelessNotificationType.Warning;
                AppComposer.Resolve<IMainViewModel>().ShowModelessNotification(messageType, IsCurrentlyRecording ? LocalizationManager.GetValue("S_ErrorRecording") : LocalizationManager.GetValue("S_GeneralErrorTitle"), e.InfoMessage.Message + LocalizationManager.GetValue("S_FullStopText") + LocalizationManager.GetValue("S_SpaceText") + errorInfo, 0);
            }
            else if (e.InfoMessage.MessageType == InformationMessageType.Log)
            {
                if (e.InfoMessage.ExceptionObject != null)
                {
                    AppComposer.Resolve<ILogger>().LogError(e.InfoMessage.Message, e.InfoMessage.ExceptionObject);
                }
                else
                {
                    AppComposer.Resolve<ILogger>().Log(e.InfoMessage.Message);
                }
            }
            else if (e.InfoMessage.MessageType == InformationMessageType.Callback)
            {
                //display the progress in UI.
                if (ProgressBarPreview != null)
                {
                    // The message text must be an integer string; Convert.ToInt32 throws
                    // FormatException otherwise.
                    ProgressBarPreview(this, new AudioLevelChangedEventArgs(Convert.ToInt32(e.InfoMessage.Message)));
                }
            }
            else if (e.InfoMessage.MessageType == InformationMessageType.Done)
            {
                //show the video output dialog view save the video after completion of combining Audio and video
                if (RecordingSaved != null)
                {
                    RecordingSaved(this, new EventArgs());
                }
            }
            else if (e.InfoMessage.MessageType == InformationMessageType.RecordingTime)
            {
            }
            else if (e.InfoMessage.MessageType == InformationMessageType.MediaStartRecordingProgressCallback)
            {
                // The text "1" tells the facade to stop polling the recording status and raises
                // RecordingStarted; any other number is ignored.
                if (Convert.ToInt32(e.InfoMessage.Message) == 1)
                {
                    _mediaManager.GetRecordingStatusStop();
                    if (RecordingStarted != null) RecordingStarted(this, EventArgs.Empty);
                }
            }
        }
        #endregion


        /// <summary>
        /// Progress is rounded to an int for the event; a value equal to 100 also unsubscribes the
        /// network handler and raises SlidesDownloadCompleted.
        /// </summary>
        private void OnSlideDownloadProgress(double progress)
        {
            if (this.MediaTrimProgressBar != null)
            {
                this.MediaTrimProgressBar(this, new MediaEditProgressChangedEventArgs(Convert.ToInt32(progress)));
            }

            // The check is exact equality on a double, so completion depends on the progress value
            // reaching exactly 100.
            if (progress == 100)
            {
                ConnectionStatus.AvailabilityChanged -= this.OnNetworkAvailabilityChanged;
                if (this.SlidesDownloadCompleted != null)
                {
                    this.SlidesDownloadCompleted(this, new EventArgs());
                }
            }
        }


        /// <summary>
        /// Returns false for a null entry or an empty remote hash; otherwise it compares the remote
        /// hash, ignoring case, with the MD5 of the local file.
        /// </summary>
        private bool CheckMD5Hash(MediaStorageFileInfo fileInfo, string downloadedFile)
        {
            bool fileMatchStatus = false;
            if (fileInfo != null)
            {
                if (!string.IsNullOrEmpty(fileInfo.Md5Hash))
                {
                    string escapeQuote = Prinera.Utilities.Localization.LocalizationManager.GetValue("S_EscapeQuoteText");
                    // Every occurrence of the localized S_EscapeQuoteText value is removed from
                    // the remote hash before the comparison.
                    string hashValue = fileInfo.Md5Hash.Replace(escapeQuote, string.Empty);
                    string localFileMD5Hash = ClientServerShared.Utilities.Encryption.MD5HashHelper.GetFileHash(downloadedFile);
                    if (string.Compare(hashValue, localFileMD5Hash, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        fileMatchStatus = true;
                    }
                }
            }
            return fileMatchStatus;
        }

        /// <summary>
        /// Unsubscribes itself on the first availability change of any kind, so it reports at most
        /// one loss per subscription, and only when the network is now unavailable.
        /// </summary>
        private void OnNetworkAvailabilityChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            ConnectionStatus.AvailabilityChanged -= this.OnNetworkAvailabilityChanged;
            if (!ConnectionStatus.IsAvailable)
            {
                if (this.SlidesDownloadError != null)
                {
                    this.SlidesDownloadError(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Shared by the sync callback and the final 100 report; reaching exactly 100 raises
        /// MediaEditCompleted.
        /// </summary>
        private void OnMediaMetaDataUpdateProgressChanged(double progress)
        {
            if (this.MediaEditProgressBar != null)
            {
                // Blocks the calling thread for 200 ms before each progress report, but only while
                // a subscriber exists.
                System.Threading.Thread.Sleep(200);
                this.MediaEditProgressBar(this, new MediaEditProgressChangedEventArgs(Convert.ToInt32(progress)));
            }

            if (progress == 100)
            {
                if (this.MediaEditCompleted != null)
                {
                    this.MediaEditCompleted(this, new EventArgs());
                }
            }
        }
    }
}
