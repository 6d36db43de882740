/*
 * Contract for the main window view model, extending IUserInteractionModel so it also raises user
 * interaction events. It holds the current content and an overlay content as plain objects,
 * changed either by handing over a UserControl directly or by a view id, and GetTargetView maps a
 * ViewNavigationId to the Type of view to show. The rest carries title bar text, window button
 * flags, state of the draw and trim windows, modeless and modal notifications, connectivity, and
 * access to the media controller and the transfer manager.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Prinera.Client.Views;
using Prinera.Contracts.Metadata;
using Prinera.ClientServerShared.ServiceClient.MediaTransferManager;
using Prinera.ClientServerShared.Utilities;
using Prinera.Client.ViewModel.Abstraction;

namespace Prinera.Client.ViewModel.Abstraction
{
    /// <summary>
    /// Delegate type for MainWindowClosing; it takes plain EventArgs instead of using the generic
    /// EventHandler.
    /// </summary>
    public delegate void WindowClosing( object sender, EventArgs args );

    public interface IMainViewModel : IUserInteractionModel
    {
        event WindowClosing MainWindowClosing;
        ICommand CloseWindowCommand { get; }
        ICommand MinimizeWindowCommand { get; }
        ICommand WindowLoadedCommand { get; set; }
        ICommand MouseEnterCommand { get; set; }
        ICommand MouseLeaveCommand { get; set; }
        object Contents { get; set; }
        object ContentsOverlay { get; set; }     
        void NavigateTo( UserControl controlToNavigateTo );
        void NavigateOverlayTo( UserControl controlToNavigateTo );
        /// <summary>
        /// The id is an int here, unlike the ViewNavigationId taken by GetTargetView; parameter is
        /// optional and defaults to null.
        /// </summary>
        void NavigateToView( int viewId, object parameter = null );
        Type GetTargetView( ViewNavigationId viewId );
        string TitleBarMessageText { get; set; }    
        string TitleBarMessageTextRaw { get; set; }
        string Logo { get; set; }
        bool IsUserAuthenticated { get; set; }
        bool ShouldShowSignoutButton { get; set; }
        bool ShouldShowCloseButton { get; set; }
        bool ShouldShowMinimizeButton { get; set; }
        float RecordingOpacity { get; set; }
        bool IsMediaTrimModalControl { get; set; }
        RecordingSessionMetadata MediaMetadata { get; set; }
        bool CanScreenDrawWindowClose { get; set; }
        int NaturalVideoHeight { get; set; }
        int NaturalVideoWidth { get; set; }
        bool IsScreenDrawWindowNull { get; set; }
        bool IsScreenDrawSettingsWindowNull { get; set; }
        bool IsMediaTrimWindowNull { get; set; }
        bool IsModelessNotificationShown { get; set; }
        string ModelessNotificationTitle { get; set; }
        string ModelessNotificationMessage { get; set; }
        bool IsConnectedToInternet { get; set; }
        bool IsLibraryMediaPreview { get; set; }
        bool IsMediaPreviewComplete { get; set; }
        /// <summary>
        /// doNotShowAgainId defaults to null; ResetDoNotShowNotificationAgainList takes an id of
        /// the same string form.
        /// </summary>
        void ShowModelessNotification( UserInteractionEventArg.ModelessNotificationType notificationType, string title, string message, int autoCloseTimeoutSecs, string doNotShowAgainId = null );
        void ShowModalNotification( UserInteractionEventArg userInteractionEventArg );
        void ResetDoNotShowNotificationAgainList( string doNotShowAgainId );
        IMediaController MediaControllerInstance { get; }
        IMediaTransferManager MediaTransferManager { get; }
        bool IsLibraryTabViewModelInitializedOnStartup { get; set; }
        bool IsRemoteSession { get; }
    }
}
