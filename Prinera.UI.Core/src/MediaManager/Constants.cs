/*
 * Named keys and modes for the media manager: which information message or internal setting to
 * use, what kind of message is raised, log session markers, and the modes and states of the
 * client, the player and the player UI. Each is a plain enum with no behavior; only
 * MediaClientMode and MediaPlayerState set their numbers explicitly.
 */
namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Members take their values from their position, so None is 0 and the default. Inserting a
    /// member anywhere but the end renumbers every later one, which matters wherever a key is
    /// stored or compared as an integer.
    /// </summary>
    public enum InformationMessageKey
    {
        None,
        AlreadyRecording,
        AskDeleteMedia,
        AskDeleteMediaDetail,
        CancelFileUpload,
        CurrentMediaInformation,
        DeleteMediaFail,
        DeleteMediaFailDetail,
        DeleteMediaSuccess,
        DeleteMediaSuccessDetail,
        DeleteTempMedia,
        ErrorFileUpload,
        ErrorMediaSave,
        FileUploadSuccess,
        FileUploadSuccessDetail,
        InfoMessageNotFound,
        PauseMediaPreview,
        ResumeMediaPreview,
        SaveMediaSuccess,
        StartFileUpload,
        StartMediaPreview,
        StartMediaPreviewFail,
        StartMediaPreviewFailDetail,
        StartMediaPreviewSuccess,
        StartMediaSave,
        StartMediaUploadFail,
        StartMediaUploadSuccess,
        StartRecording,
        StartRecordingFail,
        StartRecordingSuccess,
        StartServerConnection,
        StartServerConnectionFail,
        StartUploadCancel,
        StartWebcam,
        StopMediaSave,
        StopPreview,
        StopPreviewSuccess,
        StopRecording,
        StopRecordingFail,
        StopRecordingSuccess,
        StopWebcam,
        PauseRecording,
        PauseRecordingSuccess,
        PauseRecordingFail,
        ResumeRecording,
        ResumeRecordingSuccess,
        ResumeRecordingFail,
        PauseRecordingInitiated,
        PauseRecordingCompleted,
        ResumeRecordingInitiated,
        ResumeRecordingCompleted,
        AudioDeviceInitializationFailed,
        VideoDeviceInitializationFailed,
        MediaDeviceSelectionError,
        WebcamStartFailed,
        WebcamStopFailed,
        VoiceGetVolumeLevelFailed,
        UnexpectedError,
        DllNotFound,
        StartMediaTrimFailed,
        StopMediaTrimFailed,
        StartMediaAddSlideFailed,
        StopMediaAddSlideFailed,
        ShowFullmode
    }

    /// <summary>
    /// General is 0, so a message type that was never set reads as General.
    /// </summary>
    public enum InformationMessageType
    {
        General,
        Success,
        Cancel,
        Warning,
        Error,
        Log,
        Callback,
        Done,
        MediaTrimCallback,
        MediaAddSlideCallback,
        MediaVoiceOverCallback,
        MediaStartRecordingProgressCallback,
        RecordingTime
    }

    public enum InternalConstantsKey
    {
        None,
        LocalLogFileFormat,
        LocalLoggingDirectory,
        LocalMediaDirectory,
        LocalMediaFileFormat,
        LogFileAstrixLineFormat,
        LogFileBeginLineFormat,
        LogFileEndLineFormat,
        LogFileLineFormat,
        MediaFileExtension,
        MediaFileNameFormat,
        MediaFileSearchCriteria,
        MediaFileSeparatorChar,
        MediaTypeColumnName,
        RecordingLockFilename,
        ServerFilePath,
        ServerLogin,
        ServerPassword,
        ServerUrl
    }

    public enum LogSession
    {
        None,
        Begin,
        End
    }

    /// <summary>
    /// Record starts at 1, so default(MediaClientMode) is 0, a value with no name here;
    /// MyRecordings follows as 2.
    /// </summary>
    public enum MediaClientMode
    {
        Record = 1,
        MyRecordings
    }

    public enum MediaPlayerMode
    {
        None,
        Record,
        Preview,
        Pause,
        Resume,
        Stop
    }

    /// <summary>
    /// Values are explicit and leave gaps at 4 to 7 and 12. Casting an integer state code in a gap
    /// gives an unnamed value rather than failing.
    /// </summary>
    public enum MediaPlayerState
    {
        Undefined = 0,
        Stopped = 1,
        Paused = 2,
        Playing = 3,
        MediaEnded = 8,
        Transitioning = 9,
        Ready = 10,
        Reconnecting = 11,
        Error = 13
    }

    public enum MediaPlayerUiMode
    {
        /// <summary>
        /// Invisible, not None, is 0 and so is the default value.
        /// </summary>
        Invisible,
        None,
        Mini,
        Full
    }
}
