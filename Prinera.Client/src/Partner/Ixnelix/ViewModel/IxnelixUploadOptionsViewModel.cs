/*
 * Backs the upload-options screen for one recording session's metadata. Four commands (upload,
 * save, cancel, trim) each save the metadata through MainViewModel's media controller, unhook the
 * main-window closing handler and leave the screen. All except cancel first reject a blank title.
 * While the screen is open, closing the main window runs the same save path. Internet availability
 * comes from ConnectionStatus or MainViewModel, sets two complementary flags and a tooltip, and
 * enables the upload command.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Prinera.Client.Commands;
using Prinera.Client.ViewModel;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.Views;
using Prinera.Contracts;
using Prinera.Contracts.Metadata;
using Prinera.Utilities.Localization;
using Prinera.Utilities.Networking;
using Prinera.Utilities.UI;
using Microsoft.Practices.Unity;

namespace Prinera.Client.Partner.Ixnelix.ViewModel
{
    using System.Reflection;

    public class IxnelixUploadOptionsViewModel : ViewModelBase, IIxnelixUploadOptionsViewModel
    {
        #region Publish Events

        /// <summary>
        /// Raised just before the trim flow hides the main window.
        /// </summary>
        public event EventHandler<EventArgs> ResetFocus;

        #endregion

        #region Private Fields

        private ICommand _uploadMediaCommand;
        private ICommand _cancelUploadMediaCommand;
        private ICommand _saveMediaMetadataCommand;
        private ICommand _trimMediaCommand;
        private string _toolTipText;
        /// <summary>
        /// This flag and the next are always set to opposite values by CheckInternetConnection.
        /// </summary>
        private bool _isConnectedToInternet;
        private bool _isNotConnectedToInternet;

        #endregion

        #region Event Handlers

        private readonly RecordingSessionMetadata _metadata;

        /// <summary>
        /// Subscribed in the constructor. Each command that leaves the screen removes it, so
        /// closing the window afterwards does not save again.
        /// </summary>
        private void CurrentWindowClosing(object sender, EventArgs args)
        {
            SaveMediaMetadata();
        }

        #endregion

        #region Constructor

        public IxnelixUploadOptionsViewModel(RecordingSessionMetadata clientMediaMetadata)
        {
            _metadata = clientMediaMetadata;
            // The instance stays subscribed until one of the commands removes this handler.
            MainViewModel.Current.MainWindowClosing += CurrentWindowClosing;
            // Runs before WireEvents so the flags and tooltip are correct before the first change
            // event.
            CheckInternetConnection();
            WireEvents();

            MainViewModel.Current.TitleBarMessageText = LocalizationManager.GetValue("S_UploadOptions");
        }

        #endregion

        #region Commands

        public ICommand UploadMediaCommand
        {
            get { return _uploadMediaCommand ?? (_uploadMediaCommand = new DelegateCommand(UploadMedia, CanUploadMedia)); }
        }

        /// <summary>
        /// The command is enabled only while connected. CheckInternetConnection asks WPF to
        /// re-query this after each status change.
        /// </summary>
        private bool CanUploadMedia() { return IsConnectedToInternet; }

        private void UploadMedia()
        {
            // A blank title stops the upload before anything is saved, and the screen stays open.
            if (IsContentInvalid())
                return;

            MainViewModel.Current.MediaControllerInstance.SaveMediaMetadata(MediaMetadata);

            MainViewModel.Current.MainWindowClosing -= CurrentWindowClosing;

            // Invalid metadata only raises an error notification; navigation to the upload progress view
            // still goes ahead.
            if (!_metadata.IsMetadataValid())
            {
                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error,
                    LocalizationManager.GetValue("S_Title"), LocalizationManager.GetValue("S_UploadingDeletedMedia"), 0, null);
            }

            var viewType = LocalizationManager.GetValue("S_LibraryTabViewModelClientMediaMetadataText");
            // Unity matches a parameter override by constructor parameter name, so the localized
            // value used as the key must equal the target view model's parameter name.
            var parameterOverrides = new ParameterOverrides
            {
                {viewType, _metadata}
            };

            MainViewModel.Current.NavigateToView((int)ViewNavigationId.MediaUploadProgressView, parameterOverrides);
        }

        public ICommand SaveMediaMetadataCommand
        {
            get { return _saveMediaMetadataCommand ?? (_saveMediaMetadataCommand = new DelegateCommand(SaveMediaMetadata, CanSaveMediaMetadata)); }
        }

        /// <summary>
        /// Saving is never disabled; validation happens inside SaveMediaMetadata.
        /// </summary>
        private bool CanSaveMediaMetadata() { return true; }

        /// <summary>
        /// Saves only for Uploaded or NotUploaded sessions; any other state saves nothing, but still
        /// leaves the screen.
        /// </summary>
        private void SaveMediaMetadata()
        {
            // This return skips the finally block, so the screen stays open and the closing
            // handler stays attached. Called from window closing with a blank title, nothing is
            // saved.
            if (IsContentInvalid())
                return;
            
            try
            {
                if (_metadata.UploadStatus == UploadState.Uploaded)
                {
                    // Already uploaded media needs a connection. The WebException thrown here is
                    // caught below and shown as a notification.
                    if (!Networking.CheckInternetConnectionUsingWininet())
                    {
                        throw new WebException(LocalizationManager.GetValue("S_InternetConnectivityError"));
                    }

                    MainViewModel.Current.MediaControllerInstance.SaveMediaMetadata(MediaMetadata);
                }
                else if (_metadata.UploadStatus == UploadState.NotUploaded)
                {
                    MainViewModel.Current.MediaControllerInstance.SaveMediaMetadata(MediaMetadata);
                }
            }
            catch (Exception ex)
            {
                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error, LocalizationManager.GetValue("S_ErrorEditingMedia"),
                    ex.Message, 0, null);
            }
            finally
            {
                // Runs after a save, after an error and when no branch matched, so the user always
                // returns to the library tab.
                MainViewModel.Current.MainWindowClosing -= CurrentWindowClosing;
                LaunchViewModel.AutoTabSelectedProperty = (int)LaunchViewTabIndex.LibraryTab;
                MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView, null);
            }
        }

        /// <summary>
        /// Validates that Title is not leaved blank or of veryspaces
        /// </summary>
        /// <returns><see cref="bool"/></returns>
        private bool IsContentInvalid()
        {
            // Expects Title to be non-null. Whitespace-only titles count as blank after Trim.
            bool ValidationFlag = string.IsNullOrEmpty(MediaMetadata.Title.Trim());
            if (ValidationFlag)
            {
                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error, LocalizationManager.GetValue("S_ErrorEditingMedia"),
                    LocalizationManager.GetValue("S_TitleCannotBeLeftBlank"), 10, null);
                return true;
            }
            return false;
        }


        public ICommand CancelUploadCommand
        {
            get { return _cancelUploadMediaCommand ?? (_cancelUploadMediaCommand = new DelegateCommand(CancelUploadMedia, CanCancelUploadMedia)); }
        }
        private bool CanCancelUploadMedia() { return true; }

        private void CancelUploadMedia()
        {
            // Saves without the title check, so a blank title can be stored through cancel.
            MainViewModel.Current.MediaControllerInstance.SaveMediaMetadata(MediaMetadata);
            MainViewModel.Current.MainWindowClosing -= CurrentWindowClosing;
            LaunchViewModel.AutoTabSelectedProperty = (int)LaunchViewTabIndex.LibraryTab;
            MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView, null);
        }

        public ICommand TrimMediaCommand
        {
            get { return _trimMediaCommand ?? (_trimMediaCommand = new DelegateCommand(TrimMedia, CanTrimMedia)); }
        }
        private bool CanTrimMedia() { return true; }

        private void TrimMedia()
        {
            if (IsContentInvalid())
                return;

            // Order matters: focus is reset and the main window collapsed before saving, and the
            // edit flow starts last.
            ResetFocusForTrimView();

            System.Windows.Application.Current.MainWindow.Visibility = Visibility.Collapsed;

            MainViewModel.Current.MediaControllerInstance.SaveMediaMetadata(MediaMetadata);

            MainViewModel.Current.IsModelessNotificationShown = false;

            MainViewModel.Current.MainWindowClosing -= CurrentWindowClosing;

            var flow = Flows.EditFlowItem.CreateFlow(MediaMetadata);
            flow.Activate();
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Model for client media metadata (title, desc, etc)
        /// </summary>
        public RecordingSessionMetadata MediaMetadata
        {
            get { return _metadata; }
            // The metadata object is fixed at construction; assigning only raises a change
            // notification.
            set { FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public string RecordingTimeText
        {
            get
            {
                // Duration is in seconds. For 3725, hours, minutes and seconds are 1, 2 and 5,
                // each formatted with the localized format and joined by the localized separator.
                // TimeSpan.Hours runs from 0 to 23, so 90000 s (25 h) shows 1 hour.
                var timeRecorded = TimeSpan.FromSeconds(_metadata.Duration);
                var doubleZerosText = LocalizationManager.GetValue("S_DoubleZerosText");
                var collanText = LocalizationManager.GetValue("S_CollanText");
                var timeText = timeRecorded.Hours.ToString(doubleZerosText) + collanText + timeRecorded.Minutes.ToString(doubleZerosText) + collanText + timeRecorded.Seconds.ToString(doubleZerosText);
                return timeText;
            }

            // Assigning only raises a change notification; the text is always derived from
            // Duration.
            set { FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public string ToolTipText
        {
            get { return _toolTipText; }
            set { _toolTipText = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public bool IsConnectedToInternet
        {
            get { return _isConnectedToInternet; }
            // Setting ToolTipText raises its own notification before this property's, clearing it
            // when connected or showing the localized message when not.
            set
            {
                _isConnectedToInternet = value;
                if (_isConnectedToInternet)
                {
                    ToolTipText = null;
                }
                else
                {
                    ToolTipText = LocalizationManager.GetValue("S_NoInternetConnection");
                }
                
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool IsNotConnectedToInternet
        {
            get { return _isNotConnectedToInternet; }
            set
            {
                _isNotConnectedToInternet = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool IsMediaUploaded
        {
            // Derived from UploadStatus; the setter only notifies.
            get { return _metadata.UploadStatus == UploadState.Uploaded; }
            set { FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public bool IsMediaNotUploaded
        {
            // This and IsMediaUploaded are both false for any status other than Uploaded or
            // NotUploaded.
            get { return _metadata.UploadStatus == UploadState.NotUploaded; }
            set { FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public string Tags
        {
            // Tags are stored in the metadata's extension data under the key "Tags", not on a
            // dedicated field.
            get { return MediaMetadata.ExtensionData.GetValue<string>("Tags"); }
            set { MediaMetadata.ExtensionData["Tags"] = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        #endregion

        #region Private Methods

        private void OnAvailabilityChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            CheckInternetConnection();
        }

        private void CheckInternetConnection()
        {
            // Either source reporting a connection counts as connected.
            if (ConnectionStatus.IsAvailable || MainViewModel.Current.IsConnectedToInternet)
            {
                IsNotConnectedToInternet = false;
                IsConnectedToInternet = true;
            }
            else
            {
                IsNotConnectedToInternet = true;
                IsConnectedToInternet = false;
            }

            // Requery is invalidated through the UI helper so the upload command's CanExecute is
            // re-read after the flags change.
            var d = new MethodInvoker(CommandManager.InvalidateRequerySuggested);
            UIAccessHelper.SafeInvoke(d);
        }


        private void ResetFocusForTrimView()
        {
            // Copying the delegate first means the null check and the call use the same handler
            // list.
            var handler = ResetFocus;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void WireEvents()
        {
            // Availability changes re-run CheckInternetConnection for the life of this view model.
            ConnectionStatus.AvailabilityChanged += OnAvailabilityChanged;
        }

        #endregion
    }
}
