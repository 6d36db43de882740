/*
 * Drives the client's main window. It swaps the displayed view, raises user-interaction events for
 * dialogs and notifications, and reacts to the recorder and to network changes. Views are found
 * through an id-to-type table, which a background delegate started from the constructor builds by
 * scanning the executing assembly for NavigationTargetViewAttribute. Every read through
 * ViewNavigationIdLookup first waits for that scan to finish. Closing and sign-out ask for
 * confirmation first; when a recording is running, they stop it and finish the exit in the
 * RecordingEnded handler, using two shared flags. Window opacity drops to 0.6 during an active,
 * unpaused, non-image recording and returns to 1 otherwise, and only one instance may be
 * constructed per process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Prinera.Contracts.Interfaces.Info;

namespace Prinera.Client.ViewModel
{
    using Prinera.Client.Commands;
    using Prinera.Client.Model.Upload;
    using Prinera.Client.ViewModel.Abstraction;
    using Prinera.Client.ViewModel.Base;
    using Prinera.Client.Views;
    using Prinera.ClientServerShared;
    using Prinera.ClientServerShared.ServiceClient.MediaTransferManager;
    using Prinera.ClientServerShared.Utilities;
    using Prinera.Contracts;
    using Prinera.Contracts.Interfaces;
    using Prinera.Contracts.Metadata;
    using Prinera.Contracts.Deployment;
    using Prinera.Utilities.Localization;
    using Prinera.Utilities.Networking;
    using Prinera.Utilities.UI;

    using Microsoft.Practices.Unity;

    using System.Windows.Controls;
    using System.Windows.Forms;
    using System.Reflection;

    using Application = System.Windows.Application;
    using UserControl = System.Windows.Controls.UserControl;

    /// <summary>
    /// The media controller and the main view model itself are resolved from AppComposer on each
    /// access rather than held in fields.
    /// </summary>
    class MainViewModel : ViewModelBase, IMainViewModel, IUserInteractionModel
    {
        /// <summary>
        /// Opacity applied while an active recording runs; 1 is used whenever the window should be
        /// fully visible.
        /// </summary>
        private const float _recordingOpacityValue = 0.6f;
        /// <summary>
        /// Name of the instrumentation session file that CompleteSignout saves under the user
        /// working directory.
        /// </summary>
        private const string InstrumentationFileName = "Prinera.run";

        /// <summary>
        /// Set by Initialize to the first constructed instance and never cleared, so any later
        /// construction throws.
        /// </summary>
        private static IMainViewModel _instance;
        /// <summary>
        /// Set when the user confirms close or sign-out during a recording; OnRecordingEnded reads
        /// it to finish the exit once the recorder stops.
        /// </summary>
        private bool _appShutdownRequested;
        /// <summary>
        /// Tells sign-out apart from plain close on that deferred path; it has effect only when
        /// _appShutdownRequested is also set.
        /// </summary>
        private bool _signoutRequested;

        private ICommand _closeWindowCommand;
        private ICommand _signoutCommand;
        private ICommand _minimizeWindowCommand;
        private ICommand _closeModelessNotificationCommand;
        private ICommand _windowLoadedCommand;
        private ICommand _windowClosing;
        private ICommand _mouseLeaveCommand;
        private ICommand _mouseEnterCommand;

        private object _content;
        private object _contentOverlay;

        /// <summary>
        /// Background scan that fills _viewNavigationIdLookup. ViewNavigationIdLookup sets it back
        /// to null after waiting for it, so the wait happens at most once.
        /// </summary>
        Action _initializeDelegate;
        /// <summary>
        /// Handle returned by BeginInvoke; EndInvoke needs it to block until the scan is done.
        /// </summary>
        IAsyncResult _initializeAsycnResult;
        /// <summary>
        /// Maps combined navigation ids to view types. Read it only through ViewNavigationIdLookup,
        /// because the field is filled on another thread.
        /// </summary>
        Dictionary<int, Type> _viewNavigationIdLookup;

        /// <summary>
        /// Static, so the resolved transfer manager is cached once and shared by all instances.
        /// </summary>
        private static IMediaTransferManager _mediaTransferManager;
        private string _titleBarMessageText;

        private string _modelessNotificationTitle;
        private string _modelessNotificationMessage;

        private bool _isUserAuthenticated;
        private bool _shouldShowCloseButton;
        private bool _shouldShowSignoutButton;
        private bool _shouldShowMinimizeButton;
        private bool _isModelessNotificationShown;
        private float _recordingOpacity;
        private bool _isConnectedToInternet;
        private bool _isLibraryMediaPreview;
        private bool _isMediaPreviewComplete;
        private bool _isMediaTrimModalControl;
        private string _logo;

        /// <summary>
        /// Ids of notifications already shown with a do-not-show-again id. Only the keys matter;
        /// the values are placeholder objects.
        /// </summary>
        private Dictionary<string, object> _doNotShowAgainLookup;

        public MainViewModel()
        {
            InitializeUserInteractionModel();
            Initialize();
        }

        /// <summary>
        /// Raised from OnWindowClosing after any open screen-draw window has been marked closable.
        /// </summary>
        public event WindowClosing MainWindowClosing;

        #region Commands

        public ICommand SignoutCommand
        {
            get
            {
                return this._signoutCommand ?? (this._signoutCommand = new DelegateCommand(Signout));
            }
        }

        /// <summary>
        /// After confirmation, sign-out happens at once when nothing is recording. Otherwise the
        /// recording is stopped and both flags are set so OnRecordingEnded can finish it. Unlike
        /// CloseWindow, this path does not delete temporary trim media files.
        /// </summary>
        private void Signout()
        {
            ShowExitWarning((result) =>
            {
                if (result)
                {
                    if (MediaControllerInstance.IsCurrentlyRecording)
                    {
                        // Shutdown is deferred. OnRecordingEnded sees _appShutdownRequested and
                        // _signoutRequested and completes the sign-out once the recorder reports the end.
                        MediaControllerInstance.StopRecording(true);
                        _signoutRequested = true;
                        _appShutdownRequested = true;
                    }
                    else
                    {
                        CompleteSignout();
                    }
                }
            });
        }

        public ICommand CloseWindowCommand
        {
            get
            {
                return this._closeWindowCommand ?? (this._closeWindowCommand = new DelegateCommand(CloseWindow, CanCloseWindow));
            }
        }

        private bool CanCloseWindow()
        {
            return true;
        }

        /// <summary>
        /// Uses the same confirmation as sign-out. With no recording running, it deletes temporary
        /// trim media files and then closes the main window. During a recording it sets only
        /// _appShutdownRequested, so OnRecordingEnded closes the window later.
        /// </summary>
        private void CloseWindow()
        {
            ShowExitWarning((result) =>
            {
                if (result)
                {
                    if (MediaControllerInstance.IsCurrentlyRecording)
                    {
                        MediaControllerInstance.StopRecording(true);
                        _appShutdownRequested = true;
                    }
                    else
                    {
                        Current.MediaControllerInstance.DeleteTempMediaFilesOnTrim();
                        CloseApplication();
                    }
                }
            });
        }

        /// <summary>
        /// Builds a two-button confirmation and raises it as a user-interaction event; callback
        /// gets true only when the action with id 0 (OK) is chosen. If building the message throws,
        /// the error is logged and the dialog is still shown with whatever message was already set,
        /// possibly none.
        /// </summary>
        private void ShowExitWarning(Action<bool> callback)
        {
            // The code below writes Actions[0] and Actions[1], so the array created here must hold
            // at least two entries.
            var arg = new UserInteractionEventArg(2);

            try
            {
                var deploymentSettings = AppComposer.Resolve<IDeploymentSettings>();
                // The upload warning only applies to the PersonalCapture application type. Other types
                // fall through to the recording or plain close text.
                if (UploadManager.Instance.OnGoingUploads().Length > 0 && deploymentSettings.ApplicationType == AppType.PersonalCapture)
                {
                    arg.Message = string.Format(LocalizationManager.GetValue("F_PrineraCloseWhileMediaUploadingConfirmation"));
                }
                else
                {
                    // Partner "Ixnelix" shows the logo title text in place of the product name
                    // inside the confirmation.
                    string locKey = AppComposer.Resolve<IInformation>().ExtensionInfo().Partner == "Ixnelix" ? "S_ProductLogo_TitleText" : "S_ProductName";
                    // The recording text passes the chosen name as both format arguments; the
                    // plain close text passes it once.
                    arg.Message = MediaControllerInstance.IsCurrentlyRecording
                              ? string.Format(LocalizationManager.GetValue("F_PrineraCloseWhileRecordingConfirmation"), LocalizationManager.GetValue(locKey), LocalizationManager.GetValue(locKey))
                              : string.Format(LocalizationManager.GetValue("F_PrineraCloseConfirmation"), LocalizationManager.GetValue(locKey));
                }
            }
            catch (Exception ex)
            {
                AppComposer.Resolve<ILogger>().LogError(ex.Message, ex);
            }
            // To ExitOk and Cancel button
            for (int i = 0; i < arg.Actions.Length; i++)
            {
                // Each action's Id is its array index, which is the value ActionDoneCallback later
                // receives.
                arg.Actions[i] = new UserInteractionAction() { Id = i };
            }

            arg.Actions[0].ActionText = LocalizationManager.GetValue("S_OK");
            arg.Actions[1].ActionText = LocalizationManager.GetValue("S_Cancel");
       
            // Shown as a modal control, so it is a blocking dialog.
            arg.UserInteractionType = UserInteractionEventArg.InteractionType.ModalControl;
            // Any id other than 0, including Cancel at id 1, counts as a refusal.
            arg.ActionDoneCallback = new UserInteractionEventArg.ActionCompleted((actionId) =>
            {
                if (actionId == 0)
                {
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            });

            // No DoNotShowAgainId is assigned here, so the do-not-show-again filter does not hold
            // this confirmation back.
            OnUserInterationEvent(arg);
        }

        public ICommand MinimizeWindowCommand
        {
            get
            {
                return this._minimizeWindowCommand ?? (this._minimizeWindowCommand = new DelegateCommand(MinimizeWindow, CanMinimizeWindow));
            }
        }

        private bool CanMinimizeWindow()
        {
            return true;
        }

        /// <summary>
        /// Acts on Application.Current.MainWindow directly, not on a window handed in by the view.
        /// </summary>
        private void MinimizeWindow()
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

        public ICommand CloseModelessNotificationCommand
        {
            get
            {
                return this._closeModelessNotificationCommand ?? (this._closeModelessNotificationCommand = new DelegateCommand(CloseModelessNotification, CanCloseModelessNotification));
            }
        }

        private bool CanCloseModelessNotification()
        {
            return true;
        }

        private void CloseModelessNotification()
        {
            // Only hides the notification; any do-not-show-again id recorded for it stays in the
            // lookup.
            IsModelessNotificationShown = false;
        }

        public ICommand WindowClosing
        {
            get
            {
                return this._windowClosing ?? (this._windowClosing = new DelegateCommand(OnWindowClosing, CanWindowClose));

            }
            set
            {
                this._windowClosing = value;
            }
        }

        private bool CanWindowClose()
        {
            return true;
        }

        /// <summary>
        /// An open screen-draw window is marked closable and treated as gone before subscribers
        /// hear of the main window closing, so they see the updated flags.
        /// </summary>
        private void OnWindowClosing()
        {
            if (!Current.IsScreenDrawWindowNull)
            {
                Current.CanScreenDrawWindowClose = true;
                Current.IsScreenDrawWindowNull = true;
            }


            if (MainWindowClosing != null)
                MainWindowClosing(this, EventArgs.Empty);
        }

        public ICommand WindowLoadedCommand
        {
            get
            {
                return this._windowLoadedCommand ?? (this._windowLoadedCommand = new DelegateCommand(WindowLoaded, CanWindowLoaded));
            }
            set
            {
                this._windowLoadedCommand = value;
            }
        }

        private bool CanWindowLoaded()
        {
            return true;
        }

        /// <summary>
        /// Shows view 1 (mapped per partner in NavigateToView), then the software update notice if
        /// the setting asks for it.
        /// </summary>
        private void WindowLoaded()
        {
            // Navigate to Launch
            NavigateToView(1);

            // Show software update notice
            if (Prinera.Contracts.AppSettings.Instance.GetValue<bool>("APP_SHOW_UPDATE_NOTICE"))
            {
                // Update notification need to be displayed
                var title = String.Format(LocalizationManager.GetValue("F_SoftwareUpdateNotificationMessageTitle"), LocalizationManager.GetValue("S_ProductName"));
                var notice = String.Format(LocalizationManager.GetValue("F_SoftwareUpdateNotificationMessage"), LocalizationManager.GetValue("S_ProductName"), "4.70.0.0");

                ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Information, title, notice, 0);
                // Clearing and saving the flag means the notice appears on one load only, until
                // something sets the flag again.
                AppSettings.Instance["APP_SHOW_UPDATE_NOTICE"] = false;
                AppSettings.Instance.Save();

            }

        }

        public ICommand MouseEnterCommand
        {
            get
            {
                return this._mouseEnterCommand ?? (this._mouseEnterCommand = new DelegateCommand(MouseEnter, CanMouseEnter));
            }
            set
            {
                this._mouseEnterCommand = value;
            }
        }

        private bool CanMouseEnter()
        {
            return true;
        }

        /// <summary>
        /// Restores full opacity on hover, but only while recording; otherwise opacity is left
        /// unchanged.
        /// </summary>
        private void MouseEnter()
        {
            if (!MediaControllerInstance.IsCurrentlyRecording)
            {
                return;
            }

            RecordingOpacity = 1f;
        }

        public ICommand MouseLeaveCommand
        {
            get
            {
                return this._mouseLeaveCommand ?? (this._mouseLeaveCommand = new DelegateCommand(MouseLeave, CanMouseLeave));
            }
            set
            {
                this._mouseLeaveCommand = value;
            }
        }

        /// <summary>
        /// The leave command is enabled only while recording. MouseLeave checks recording again and
        /// adds the pause, cancel and image conditions.
        /// </summary>
        private bool CanMouseLeave()
        {
            return MediaControllerInstance.IsCurrentlyRecording;
        }

        /// <summary>
        /// Dims to 0.6 under the same conditions as OnAfterRecordingCountDown, so leaving the
        /// window never dims a paused, cancelled or image capture.
        /// </summary>
        private void MouseLeave()
        {
            if (MediaControllerInstance.IsCurrentlyRecording && !MediaControllerInstance.HasRecordingBeenPaused
                                                             && !MediaControllerInstance.HasRecordingBeenCancelled && MediaControllerInstance.CurrentMediaType != MediaType.Image)
            {
                this.RecordingOpacity = _recordingOpacityValue;
            }
        }
        #endregion Commands

        #region Properties

        /// <summary>
        /// Bound view content; NavigateTo and NavigateToView change the screen by setting it. The
        /// change notification name comes from reflection on the running accessor.
        /// </summary>
        public object Contents
        {
            get
            {
                return this._content;
            }
            set
            {
                this._content = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// A separate slot from Contents, set by NavigateOverlayTo; setting either one leaves the
        /// other unchanged.
        /// </summary>
        public object ContentsOverlay
        {
            get
            {
                return _contentOverlay;
            }

            set
            {
                this._contentOverlay = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        public void NavigateTo(UserControl controlToNavigateTo)
        {
            this.Contents = controlToNavigateTo;
        }

        public void NavigateOverlayTo(UserControl controlToNavigateTo)
        {
            this.ContentsOverlay = controlToNavigateTo;
        }

        /// <summary>
        /// Maps viewId through the partner name from extension info. If the mapped id has no
        /// registered view, the plain viewId is tried; if that is missing too, the dictionary
        /// indexer throws KeyNotFoundException. The first call may block until the startup type
        /// scan ends.
        /// </summary>
        public void NavigateToView(int viewId, object parameter = null)
        {
            var partner = AppComposer.Resolve<IInformation>().ExtensionInfo().Partner;

            var id = ViewNavigationManager.GetViewId(partner, viewId);
                    AppComposer.Resolve<ILogger>().Log("NavigateToView - Partner:" + partner + " ViewId:" + id);
                    // If navigation id not found, return the requested id
                    if (!ViewNavigationIdLookup.ContainsKey(id))
                    {
                        id = viewId;
                    }

                    // Get the target view type
                    Type targetViewType = ViewNavigationIdLookup[id];

                    // Create a delegate using Windows
                    // Forms, since WinForms is a Shell
                    // for WPF elements (or explicitly use
                    // Dispatcher.Invoke with your WPF control).
                    MethodInvoker mi = () =>
                    {
                        // if parameter is not null then send parameter along.
                        if (parameter is ParameterOverrides)
                            Contents = AppComposer.Resolve(targetViewType, (ParameterOverrides)parameter);
                        else
                            Contents = AppComposer.Resolve(targetViewType);
                    };

                    // The view is resolved inside the invoker, so it is built wherever SafeInvoke
                    // runs it. A parameter that is not ParameterOverrides is ignored and the view
                    // is resolved without overrides.
                    UIAccessHelper.SafeInvoke(mi);

        }

        /// <summary>
        /// Resolves ids and falls back the same way as NavigateToView, but without logging or
        /// changing Contents; callers get only the type.
        /// </summary>
        public Type GetTargetView(ViewNavigationId viewId)
        {
            var partner = AppComposer.Resolve<IInformation>().ExtensionInfo().Partner;

            var id = ViewNavigationManager.GetViewId(partner, (int)viewId);

            // If navigation id not found, return the requested id
            if (!ViewNavigationIdLookup.ContainsKey(id))
            {
                id = (int)viewId;
            }

            // Get the target view type
            Type targetViewType = ViewNavigationIdLookup[id];

            return targetViewType;
        }

        /// <summary>
        /// Resolved from the container on every access; the handlers subscribed in Initialize are
        /// attached to whichever instance was resolved at that time.
        /// </summary>
        public IMediaController MediaControllerInstance
        {
            get
            {
                return AppComposer.Resolve<IMediaController>();
            }
        }

        public IMediaTransferManager MediaTransferManager
        {
            get { return _mediaTransferManager ?? (_mediaTransferManager = AppComposer.Resolve<IMediaTransferManager>()); }
        }

        /// <summary>
        /// Resolves the registered IMainViewModel on each call rather than returning _instance.
        /// </summary>
        public static IMainViewModel Current
        {
            get
            {
                return AppComposer.Resolve<IMainViewModel>();
            }
        }

        /// <summary>
        /// Null or empty input is stored as string.Empty; any other text goes through
        /// DataEncoding.CapitalizText before it is stored.
        /// </summary>
        public string TitleBarMessageText
        {
            get
            {
                return _titleBarMessageText;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _titleBarMessageText = string.Empty;
                }
                else
                {
                    value = DataEncoding.CapitalizText(value);
                    _titleBarMessageText = value;
                }
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }
        public string Logo
        {
            get
            {
                return _logo;
            }
            set
            {
                _logo = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Stores the value unchanged, including null, but raises the change for
        /// TitleBarMessageText, so bindings to that property show the raw text.
        /// </summary>
        public string TitleBarMessageTextRaw
        {
            get
            {
                return _titleBarMessageText;
            }
            set
            {
                _titleBarMessageText = value;
                FirePropertyChangedEvent("TitleBarMessageText");
            }
        }

        public bool IsUserAuthenticated
        {
            get
            {
                return _isUserAuthenticated;
            }
            set
            {
                _isUserAuthenticated = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }
       

        public bool ShouldShowSignoutButton
        {
            get
            {
                return _shouldShowSignoutButton;
            }
            set
            {
                _shouldShowSignoutButton = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        public bool ShouldShowMinimizeButton
        {
            get
            {
                return _shouldShowMinimizeButton;
            }
            set
            {
                _shouldShowMinimizeButton = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        public bool ShouldShowCloseButton
        {
            get
            {
                return _shouldShowCloseButton;
            }
            set
            {
                _shouldShowCloseButton = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        public float RecordingOpacity
        {
            get
            {
                return _recordingOpacity;
            }
            set
            {
                _recordingOpacity = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        public bool IsModelessNotificationShown
        {
            get
            {
                return _isModelessNotificationShown;
            }
            set
            {
                _isModelessNotificationShown = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        public string ModelessNotificationTitle
        {
            get
            {
                return _modelessNotificationTitle;
            }
            set
            {
                _modelessNotificationTitle = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        public string ModelessNotificationMessage
        {
            get
            {
                return _modelessNotificationMessage;
            }
            set
            {
                _modelessNotificationMessage = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        public bool IsConnectedToInternet
        {
            get
            {
                return _isConnectedToInternet;
            }
            set
            {
                _isConnectedToInternet = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        public bool IsLibraryTabViewModelInitializedOnStartup { get; set; }

        /// <summary>
        /// True when running inside a Remote Desktop (terminal server) session; it is read from
        /// Windows Forms SystemInformation on each access.
        /// </summary>
        public bool IsRemoteSession
        {
            get
            {
                return SystemInformation.TerminalServerSession;
            }
        }

        #region Media Trim

        public RecordingSessionMetadata MediaTrimMetadata { get; set; }

        //added to store Edited MetaData
        public RecordingSessionMetadata MediaMetadata { get; set; }

        public bool IsLibraryMediaPreview
        {
            get
            {
                return _isLibraryMediaPreview;
            }
            set
            {
                _isLibraryMediaPreview = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        public bool IsMediaPreviewComplete
        {
            get
            {
                return _isMediaPreviewComplete;
            }
            set
            {
                _isMediaPreviewComplete = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }
        #region Media Trim Window Modal Popup
        public bool IsMediaTrimModalControl
        {
            get
            {
                return _isMediaTrimModalControl;
            }
            set
            {
                _isMediaTrimModalControl = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }
        #endregion
        #endregion

        #region ScreenDraw
        public bool IsHighlighter { get; set; }

        /// <summary>
        /// OnWindowClosing sets this to true so an open screen-draw window may close together with
        /// the main window.
        /// </summary>
        public bool CanScreenDrawWindowClose { get; set; }

        public int NaturalVideoHeight { get; set; }

        public int NaturalVideoWidth { get; set; }

        /// <summary>
        /// OnWindowClosing touches the screen-draw flags only when this is false, and sets it to
        /// true afterwards.
        /// </summary>
        public bool IsScreenDrawWindowNull { get; set; }
        public bool IsScreenDrawSettingsWindowNull { get; set; }

        public bool IsMediaTrimWindowNull { get; set; }
        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Packs the values into a modeless UserInteractionEventArg. With a doNotShowAgainId, only
        /// the first call with that id is raised; later calls are dropped until
        /// ResetDoNotShowNotificationAgainList removes the id.
        /// </summary>
        public void ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType notificationType, string title, string message, int autoCloseTimeoutSecs,string doNotShowAgainId=null)
        {
            var arg = new UserInteractionEventArg();
            arg.Title = title;
            arg.Message = message;
            arg.AutoCloseTimeoutSecs = autoCloseTimeoutSecs;
            arg.TypeOfModelessNotification = notificationType;
            arg.DoNotShowAgainId = doNotShowAgainId;

            OnUserInterationEvent(arg);

        }

        /// <summary>
        /// Raised as given; a DoNotShowAgainId on the argument suppresses repeats just as it does
        /// for modeless notifications.
        /// </summary>
        public void ShowModalNotification(UserInteractionEventArg userInteractionEventArg)
        {
            OnUserInterationEvent(userInteractionEventArg);
        }

        /// <summary>
        /// Removes every recorded id that contains doNotShowAgainId as a substring, so resetting
        /// "Upload" clears both "UploadFailed" and "UploadDone". Keys are collected first because
        /// removing from a Dictionary while enumerating its keys throws. A null id throws from
        /// string.Contains.
        /// </summary>
        public void ResetDoNotShowNotificationAgainList(string doNotShowAgainId)
        {
            List<string> keysToRemove = new List<string>();
            foreach (var item in _doNotShowAgainLookup.Keys)
            {
                if (item.Contains(doNotShowAgainId))
                {
                    keysToRemove.Add(item);
                }
            }
            foreach (var item in keysToRemove)
            {
                _doNotShowAgainLookup.Remove(item);
            }
        }
        #endregion

        #region Helper Properties

        /// <summary>
        /// The first read blocks in EndInvoke until the assembly scan finishes, and any exception
        /// thrown by the scan is rethrown here. Later reads return the table directly.
        /// </summary>
        private Dictionary<int, Type> ViewNavigationIdLookup
        {
            get
            {
                if (_initializeDelegate != null)
                {
                    _initializeDelegate.EndInvoke(_initializeAsycnResult);
                    _initializeDelegate = null;
                }

                return _viewNavigationIdLookup;
            }
        }

        #endregion Helper Properties

        #region Helper Methods and Events

        /// <summary>
        /// The single-instance check comes before any event subscription, so a rejected second
        /// instance is not attached to media controller or network events.
        /// </summary>
        void Initialize()
        {
            ShouldShowMinimizeButton = true;

            if (_instance != null)
            {
                throw new InvalidOperationException(LocalizationManager.GetValue("F_MainViewModelMoreThanOneVMErrorText"));
            }
            _instance = this;



            RecordingOpacity = 1f;
            this.MediaControllerInstance.AfterRecordingCountDown += this.OnAfterRecordingCountDown;
            this.MediaControllerInstance.RecordingEnded += this.OnRecordingEnded;
            this.MediaControllerInstance.RecordingPaused += this.OnRecordingPaused;
            this.MediaControllerInstance.RecordingResumed += this.OnRecordingResumed;
            ConnectionStatus.AvailabilityChanged += OnNetworkAvailabilityChanged;

            // Created before the delegate starts, so the background scan has a table to fill.
            _viewNavigationIdLookup = new Dictionary<int, Type>();

            _initializeDelegate = () =>
            {
                foreach (Type t in Assembly.GetExecutingAssembly().GetTypes())
                {
                    foreach (var attribute in t.GetCustomAttributes(false))
                    {
                        if (attribute is NavigationTargetViewAttribute)
                        {
                            NavigationTargetViewAttribute navViewAttr = (NavigationTargetViewAttribute)attribute;
                            // Keys are built with the same ViewNavigationManager.GetViewId call
                            // used by NavigateToView and GetTargetView, so lookups match
                            // registrations.
                            var id = ViewNavigationManager.GetViewId(navViewAttr.NavigationGroupViewId, navViewAttr.NavigationTargetViewId);
                            // If two types produce the same combined id, Add throws; the exception
                            // surfaces when ViewNavigationIdLookup calls EndInvoke.
                            _viewNavigationIdLookup.Add(id, t);
                        }
                    }
                }
            };
            // Runs the scan on a thread-pool thread, so construction does not wait for reflection
            // over every type in the assembly.
            _initializeAsycnResult = _initializeDelegate.BeginInvoke(null, null);
        }
        private void OnRecordingPaused(object sender, EventArgs e)
        {
            RecordingOpacity = 1f;
        }

        private void OnRecordingResumed(object sender, EventArgs e)
        {
            RecordingOpacity = _recordingOpacityValue;
        }

        /// <summary>
        /// Always restores full opacity. It finishes an exit only when the user confirmed close or
        /// sign-out during the recording.
        /// </summary>
        private void OnRecordingEnded(object sender, EventArgs e)
        {
            RecordingOpacity = 1f;
            if (_appShutdownRequested)
            {
                if (_signoutRequested)
                {
                    CompleteSignout();
                }
                else
                {
                    CloseApplication();
                }
            }
        }

        /// <summary>
        /// Uploads instrumentation and waits at most 60000 ms (60 s) on the returned handle,
        /// continuing whether or not it was signaled. It then starts a new session, saves it, and
        /// logs out. Environment.Exit ends the process directly, so the main window is not closed
        /// through CloseApplication.
        /// </summary>
        private void CompleteSignout()
        {
            var instrumentation = AppComposer.Resolve<IInstrumentation>();

            var wait = instrumentation.Upload();
            wait.WaitOne(60000);

            instrumentation.StartNewSession();
            instrumentation.Save(System.IO.Path.Combine(AppSettings.Instance.UserWorkingDirectory, InstrumentationFileName));

            AppSettings.Instance.Logout();
            Environment.Exit(-9);
        }

        /// <summary>
        /// Dims the window once the countdown ends, unless nothing is recording, the capture is
        /// paused or cancelled, or it is an image.
        /// </summary>
        private void OnAfterRecordingCountDown(object sender, EventArgs e)
        {
            if (!MediaControllerInstance.IsCurrentlyRecording || MediaControllerInstance.HasRecordingBeenPaused
               || MediaControllerInstance.HasRecordingBeenCancelled || MediaControllerInstance.CurrentMediaType == MediaType.Image)
            {
                return;
            }

            RecordingOpacity = _recordingOpacityValue;
        }

        /// <summary>
        /// Closes through the main window, unlike CompleteSignout, which ends the process directly.
        /// </summary>
        private void CloseApplication()
        {
            Application.Current.MainWindow.Close();
        }




        /// <summary>
        /// Reads ConnectionStatus.IsAvailable rather than the event arguments. When the network
        /// returns, product details are refreshed on a thread-pool thread so the handler returns at
        /// once. If ISecurityManager cannot be resolved, the exception is swallowed and nothing is
        /// refreshed.
        /// </summary>
        private void OnNetworkAvailabilityChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            IsConnectedToInternet = ConnectionStatus.IsAvailable;
            if (ConnectionStatus.IsAvailable)
            {
                ISecurityManager securityManager = null;
                try
                {
                    securityManager = AppComposer.Resolve<ISecurityManager>();
                }
                catch { }

                if (securityManager != null)
                {
                    System.Threading.ThreadPool.QueueUserWorkItem((a) =>
                    {
                        securityManager.SetProductDetails();
                    });
                }
            }
        }

        public event EventHandler<UserInteractionEventArg> UserInterationEvent;

        /// <summary>
        /// With no subscribers nothing happens, and the do-not-show-again id is not recorded, so
        /// the message can still appear once a subscriber exists. Otherwise the filter runs, and if
        /// it allows the message, the event is raised through UIAccessHelper.SafeInvoke.
        /// </summary>
        protected void OnUserInterationEvent(UserInteractionEventArg eventArg)
        {
            if (UserInterationEvent != null)
            {
                if (!MessageShouldNotbeShownAgain(eventArg))
                {
                    return;
                }
                MethodInvoker mi = () => this.UserInterationEvent(this, eventArg);
                UIAccessHelper.SafeInvoke(mi);
            }
        }

        /// <summary>
        /// Values in the lookup are never read; only key presence decides whether a notification is
        /// repeated.
        /// </summary>
        private void InitializeUserInteractionModel()
        {
            _doNotShowAgainLookup = new Dictionary<string, object>();

        }

        /// <summary>
        /// Returns true when the message may be shown. Without an id the result is always true.
        /// With an id, the first call records it and returns true, and any later call with the same
        /// id returns false. Example: two warnings with id "X" give true then false, so only the
        /// first is shown.
        /// </summary>
        private bool MessageShouldNotbeShownAgain(UserInteractionEventArg eventArg)
        {
            if (!string.IsNullOrEmpty(eventArg.DoNotShowAgainId))
            {
                if (_doNotShowAgainLookup.ContainsKey(eventArg.DoNotShowAgainId))
                {
                    return false;
                }

                _doNotShowAgainLookup.Add(eventArg.DoNotShowAgainId, new object());
            }


            return true;
        }




        #endregion Helper Methods and Events
    }
}
