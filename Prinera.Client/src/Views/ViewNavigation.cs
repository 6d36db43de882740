/*
 * Enums naming view groups and navigable views; ViewNavigationId is the key that
 * IMainViewModel.GetTargetView maps to a view Type.
 */
namespace Prinera.Client.Views
{
    public enum ViewNavigationGroup
    {
        None,
        Ixnelix,
        Ensemble,
        Zenralia,
        QuareNia,
        Medial,
        Arc

    }
    public enum ViewNavigationId
    {
        /// <summary>
        /// Members take values counting from 0 in declaration order, so inserting one shifts the
        /// int value of every member after it.
        /// </summary>
        AuthenticationView,
        MainLaunchView,
        RecordTabView,
        LibraryTabView,
        SettingsTabView,
        HelpTabView,
        ScreenCaptureOptionsView,
        ScreenRecordingView,
        WebcamRecordingView,
        MediaMetadataUploadOptions,
        MediaUploadProgressView,
        MediaSharingView,
        MediaUploadToPartnerSuccessView,
        ScreenAreaCaptureView,
        MultiVideoRecording,
        DrawTools,
        AudioRecordingView,
        SettingsWait
    }
}
