/*
 * Contract for the object that drives recording, media editing, slides and metadata work on the
 * client. Callers start, pause, resume and stop a recording through methods and follow it through
 * events, from countdown to saved file, while flags such as IsCurrentlyRecording,
 * HasRecordingBeenPaused and HasRecordingErroredOut report where a session stands. Devices are
 * exposed as index-to-name lists next to selected video and audio indexes. Trimming and slide
 * insertion are set up through trim points and flags, then started by the process-start methods,
 * with progress reported through separate trim and edit progress events.
 */
using Prinera.Contracts.Metadata;
using Prinera.ClientServerShared.MediaService;
using System;
using System.Collections.Generic;
using System.Drawing;
using Prinera.ClientServerShared.ProductService.DataContracts;
using Prinera.ClientServerShared.Utilities;
using Prinera.ClientServerShared.ServiceClient.MediaTransferManager;
using Prinera.UI.Core.MediaManager;
using Prinera.Contracts.Interfaces;
using System.IO;
using Prinera.Utilities;
using Prinera.Utilities.DrawToolsLib;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface IMediaController
    {
        event EventHandler<EventArgs> BeforeRecordingCountDown; //Recording Will start after couple of seconds so just wanted to know if countdown has started
        event EventHandler<EventArgs> AfterRecordingCountDown; //Recording has started, now show progress bar
        event EventHandler<EventArgs> RecordingPaused;
        event EventHandler<EventArgs> RecordingResumed;
        event EventHandler<EventArgs> RecordingEnded; //Emitted after recording has started and ended
        event EventHandler<EventArgs> RecordingStopped; //Emitted when recording has been stopped
        event EventHandler<EventArgs> RecordingStarted;
        /// <summary>
        /// Carries AudioLevelChangedEventArgs rather than plain EventArgs, so audio-level data
        /// travels with this event.
        /// </summary>
        event EventHandler<AudioLevelChangedEventArgs> ProgressBarPreview;
        event EventHandler<EventArgs> RecordingSaved; //Emitted when a new recording is completed & saved successfully
        event EventHandler<EventArgs> GenerateMediaFrames;
        event EventHandler<MediaTrimEventArgs> OnMediaTrim;
        /// <summary>
        /// Trim progress and general edit progress are separate events that share
        /// MediaEditProgressChangedEventArgs.
        /// </summary>
        event EventHandler<MediaEditProgressChangedEventArgs> MediaTrimProgressBar;
        event EventHandler<MediaEditProgressChangedEventArgs> MediaEditProgressBar;
        event EventHandler<EventArgs> MediaEditCompleted;
        event EventHandler<EventArgs> SlidesDownloadCompleted;
        event EventHandler<EventArgs> SlidesDownloadError;
        event EventHandler<EventArgs> MediaMetaDataServiceUpdateCompleted;
        event EventHandler<EventArgs> OnScreenDrawSettingsWindowOpened;
        event EventHandler<EventArgs> DeviceStateChanged;
        /// <summary>
        /// These window requests carry WindowInitializeEventArgs, unlike the plain visibility and
        /// close events beside them.
        /// </summary>
        event EventHandler<WindowInitializeEventArgs> OnScreenDrawWindowRequested;       
        event EventHandler<EventArgs> OnScreenDrawSettingsWindowVisibilityChanged;  
        event EventHandler<EventArgs> OnScreenDrawWinwindowCloseRequested;
        event EventHandler<EventArgs> OnMediaControlInitialize;
        event EventHandler<EventArgs> OnMediaControlClose;
        event EventHandler<WindowInitializeEventArgs> OnMediaEditInitialized;
        event EventHandler<WindowInitializeEventArgs> OnSelectAreaInitialized;

        IMediaPlayerClient MediaPlayerClient { get; }
        string MediaFolderPath { get; }
        MediaType CurrentMediaType { get; set; }
        string CurrentOutputFile { get; }
        bool IsCurrentlyRecording { get; set; }
        bool IsBaselineModeCapture { get; set; }
        bool HasRecordingBeenCancelled { get; }
        bool HasRecordingBeenPaused { get; }
        bool HasRecordingErroredOut { get; }
        /// <summary>
        /// Start and stop times are read-only here, and ElapsedRecordingTime is a separate
        /// read-only TimeSpan.
        /// </summary>
        DateTime RecordingStartTime { get; }
        DateTime RecordingStopTime { get; }
        TimeSpan ElapsedRecordingTime { get; }
        string LogFileStoragePath { get; }
        bool Force720pResolution { get; set; }
        int CameraOutputResolution { get; set; }
        int SelectedVideoIndex { get; set; }
        int SelectedAudioIndex { get; set; }
        bool IsMediaRecordingCancelled { get; set; } //Cancel Button has been Hit on the Web Camera Recording Window
        /// <summary>
        /// Devices are lists of int-to-string pairs; the int keys share their type with
        /// SelectedVideoIndex and SelectedAudioIndex.
        /// </summary>
        List<KeyValuePair<int, string>> AudioDevice { get; set; }
        List<KeyValuePair<int, string>> VideoDevice { get; set; }
        ProductFeatureDefinition ProductDefinition { get; set; }
        /// <summary>
        /// FreeSkuDefinition is read-only while ProductDefinition is settable.
        /// </summary>
        ProductFeatureDefinition FreeSkuDefinition { get; }
        int SelectedScreenNumber { get; set; }
        bool IsMediaReadyToTrim { get; set; }
        bool IsTrimming { get; set; }
        double TrimStartPoint { get; set; }
        double TrimEndPoint { get; set; }
        bool TrimExistingMedia { get; set; }
        string MediaFolderPathForTrim { get; }
        bool AddSlidesToMedia { get; set; }
        bool IsMediaTrimInTrimWIndow { get; set; } //If the User has hit the Trim button and are in trim/add slides state
        bool IsMediaTrimInWindowCompleted { get; set; } //If the trim/add slides is in progress within the trim window
        bool IsSlidesFetchCompleted { get; set; } //Becomes true if slides fetch completed
        bool IsMediaMetaDataFetchCompleted { get; set; } // Becomes true if fetch metadata process is completed
        bool IsLibraryTabUpdateProgress { get; set; } //Expected to be true when it is downloading metadata from server
        /// <summary>
        /// Width and height are passed by ref, so results come back through the caller's variables
        /// rather than a return value.
        /// </summary>
        void GetMediaDimensions( string filePath, ref uint width, ref uint height );
        /// <summary>
        /// Takes unsigned dimensions, the same uint form that GetMediaDimensions writes into its
        /// ref arguments.
        /// </summary>
        void GetMediaGenerateThumbNailSeries( string filePath, uint width, uint height, int numberofThumbnails );
        void StartMediaTitleSlideProcess( string fileName, byte[] buffer );
        void StartMediaCreditSlideProcess( string fileName, byte[] buffer );
        void StartRecording( RecordingSessionMetadata mediaId );
        void StopRecording( bool waitForCompletion );
        void OnRecordingEnded();
        void PauseRecording();
        void ResumeRecording();
        /// <summary>
        /// Point here is System.Drawing.Point, since System.Drawing is the Point namespace imported
        /// in this file.
        /// </summary>
        void SelectAreaToRecord( RecordingSessionMetadata metadata, Point StartPoint, Point EndPoint );
        MediaTypeFlavor MediaFileExtension( MediaType mediaType ); //Checks the MediaType and returns the MediaTypeFlavor
        void SaveMediaMetadata( RecordingSessionMetadata mediaMetadata );
        /// <summary>
        /// Both enumerators return the same list shape as the AudioDevice and VideoDevice
        /// properties.
        /// </summary>
        List<KeyValuePair<int,string>> EnumerateVideoDevices();
        List<KeyValuePair<int, string>> EnumerateAudioDevices();
        void ReleaseAVSLogFileHandle();
        void RegisterDeviceNotification();
        void UnRegisterDevices();
        void StartWebCamPreview();
        void StopWebCamPreview();
        void ToggleWebCamPreview( bool isVisible );
        void StartVoiceRecording();
        void StopVoiceRecording();
        void ChangeCameraResolution();
        /// <summary>
        /// RecordedMediaDuration takes no arguments, while GetMediaDuration takes a file name and a
        /// chop flag.
        /// </summary>
        double RecordedMediaDuration();
        double GetMediaDuration( string fileName, bool isChop );
        void DeleteMediaFilesOnCancel();
        /// <summary>
        /// The number of chop time stamps is passed as its own argument, separate from the array's
        /// length.
        /// </summary>
        void TrimmedMediaProcessStart( string fileName, int[] chopTimeStamps, int numberOfChopTimeStamps );
        /// <summary>
        /// Slide content arrives as raw byte buffers for the start and end slides, together with
        /// the target media file name.
        /// </summary>
        void MediaAddSlideProcessStart( string fileName, byte[] startSlideDataBuffer, byte[] endSlideDataBuffer );
        void DeleteTempMediaFilesOnTrim();
        void DeleteDirectory( string targetDir );
        void PerformSlidesDownload();
        void UpdateMediaMetaDataFromServer( ILibrarySync syncInterface, FileInfo[] files );
        void GetDesktopAccess( IntPtr hwnd, bool clickThrough );
        void InitializeMediaControl();
        void GetMediaHeightWidth();
        /// <summary>
        /// Takes the concrete ScreenAreaCaptureViewModel class, not the IScreenAreaCaptureViewModel
        /// interface.
        /// </summary>
        void ShowSelectAreaMaskedWindow(ScreenAreaCaptureViewModel screenAreaCaptureViewModel);
    }
}
