namespace Prinera.Utilities.General
{
    /// <summary>
    /// Result codes of the capture engine; the member name is the localization key of its user text.
    /// </summary>
    public enum ClientExceptionMessageKey
    {
        None = 0,
        Success = 0,
        SuccessCode = 0,
        MediaPlayerClientNotFound = 1,
        MediaPlayerNotFound = 2,
        PreviewPlayerNotFound = 3,
        LogFileOpenFailed = 4,
        DeleteRecordedMediaFileFailed = 5,
        FailedToFindVideoInputDevices = 6,
        FailedToEnumerateAudioDevice = 7,
        WebcamIsUsedByOtherApplication = 8,
        WebcamDeviceSlowOrBusy = 9,
        NullDisplayWindow = 10,
        MicTurnedOffOrNoMicrophoneDetected = 11,
        WebCamera_Busy = 12,
        WebCamera_DoesNotRespond = 13,
        NonCriticalPerformanceWarning = 14,
        WebcamRecordNotInitNotCrit = NonCriticalPerformanceWarning
    }
}
