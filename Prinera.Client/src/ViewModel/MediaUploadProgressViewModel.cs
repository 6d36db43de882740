using Prinera.Client.Commands;
using Prinera.Client.Model.Upload;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.Views;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Interfaces.MediaUploads;
using Prinera.Contracts.Metadata;
using Prinera.Utilities.Localization;
using Prinera.Utilities.Networking;
using System;
using System.IO;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ProductDefinition = Prinera.ClientServerShared.ProductService.DataContracts.ProductFeatureDefinition;

namespace Prinera.Client.ViewModel
{
    /// <summary>
    /// ViewModel to handle Client Media Metadata entities.
    /// </summary>
    internal class MediaUploadProgressViewModel :
        ViewModelBase,
        IMediaUploadProgressViewModel
    {
        private String _uploadDestinationText;
        private ICommand _cancelUploadMediaCommand;
        private ICommand _closeWindowCommand;
        private Int32 _uploadProgressPct;
        private String _uploadCompleteTimeEstimateText;
        private String _recordindTimeText;
        private Boolean _isInitializingTransfer;
        private Boolean _isCurrentlyUploading;
        private Boolean _isUploadCompleted;
        private readonly Timer _uploadProgressTimer = new Timer(2000);
        private long _totalUploadFileSize;
        private readonly ILogger _logger;
        private String _prineraDestination;
        private Boolean _uploadingToPrinera;

        /// <summary>
        /// Takes the session to show; the upload itself is queued at background priority so the
        /// view can render first.
        /// </summary>
        public MediaUploadProgressViewModel( RecordingSessionMetadata clientMediaMetadata )
        {
            // Get a reference to ILogger
            _logger = AppComposer.Resolve<ILogger>();

            ClientMediaMetadataUploading = clientMediaMetadata;

            // Initialize Object.
            Initialize();

            // Text shown to user for destination
            String partner = AppComposer.Resolve<Contracts.Interfaces.Info.IInformation>().ExtensionInfo().Partner;
            // Indicate whether we are uploading to Prinera
            _uploadingToPrinera = partner == "Prinera";
            // Use "Aldea" when the partner is "Xsn"
            String friendlyPartnerName = partner == "Xsn" ? "Aldea" : partner;

            // Depending on whether or not we are uploading to Prinera we 
            // have different text in the UI
            if (_uploadingToPrinera)
            {
                // Check where were are uploading TO
                _prineraDestination = clientMediaMetadata.ExtensionData.GetValue<String>("PRINERA_UPLOAD_DEST");
                // The Vimeo message is a fixed English string, while every other destination
                // message comes from localization.
                UploadDestinationText = _prineraDestination == "VIMEO" ? "Your media is being uploaded to Vimeo" : LocalizationManager.GetValue("S_MediaUploadProgressViewModeYourMediaIsBeingUploadedToPrineraText");
            }
            else
            {
                // The localized format takes the partner name as its only argument, with "Xsn"
                // shown as "Aldea".
                UploadDestinationText = String.Format(LocalizationManager.GetValue("S_MediaUploadProgressViewModelAndPartnerText"), friendlyPartnerName);
            }

            // Fire off upload - that way it'll load the UI at least
            Application.Current.Dispatcher.BeginInvoke( new Action( PerformMediaUpload ), DispatcherPriority.Background );
        }

        #region Helper Methods
        private void PerformMediaUpload()
        {
            if (ClientMediaMetadataUploading.UploadStatus == UploadState.Uploaded)
            {
                IsUploadCompleted = true;
            }
            else
            {
                _totalUploadFileSize = ClientMediaMetadataUploading.GetSessionSize();

                // The handler is attached only on this path, so an already uploaded session never
                // polls; each call of this method would add another handler.
                _uploadProgressTimer.Elapsed += (Object sender, ElapsedEventArgs args) =>
                {
                    // System.Timers.Timer raises Elapsed on a thread-pool thread, so everything
                    // below runs off the UI thread, including the completion and error paths.
                    UploadProgress progress = UploadManager.Instance.GetProgress(ClientMediaMetadataUploading.SessionID);

                    if (progress.Result == UploadResult.Error)
                    {
                        OnUploadError();
                    }
                    else if (progress.Progress > 0)
                    {
                        // A progress of 0 keeps the preparing text and leaves the percent
                        // untouched, so a stalled start shows no numbers.
                        IsInitializingTransfer = false;
                        // Only the percent field is stored; the text property below has no field
                        // and rebuilds its value from this one, so this must be set first.
                        UploadProgressPct = progress.Progress;
                        UploadProgressPctText = progress.Progress.ToString();
                        // A completed result is only handled once progress is above 0; a completed
                        // report at 0 would never stop the timer.
                        if (progress.Result != UploadResult.Success)
                        {
                            SetUploadEstimatedTime(progress.UploadSpeed, progress.EstimatedTimeLeft);
                        }
                        else
                        {
                            OnUploadComplete();
                        }
                    }
                };

                try
                {
                    // Reopening this screen for a session the manager is already sending reuses
                    // that upload instead of queueing a second one.
                    if (!UploadManager.Instance.IsUploading(ClientMediaMetadataUploading.SessionID))
                    {
                        UploadManager.Instance.Upload(ClientMediaMetadataUploading);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError("Exception when adding session to uploader", ex);
                    // The timer is still started below after this, so a failed add is followed by
                    // polling and a later error report for the same session.
                    OnUploadError();
                }

                // The timer polls every 2000 ms, so the display lags the real upload by up to two
                // seconds.
                _uploadProgressTimer.Start();

                IsUploadCompleted = false;
                IsCurrentlyUploading = true;
            }
        }

        /// <summary>
        /// This method is executed AFTER the upload is complete. Make sure that there is no heavy lifting to perform
        /// here as it's still run in a background thread. Don't access UI here
        /// </summary>
        private void OnUploadComplete()
        {
            // Stopped first so a later tick does not see the completed result again and repeat the
            // storage update and navigation.
            _uploadProgressTimer.Stop();

            IsUploadCompleted = true;
            IsCurrentlyUploading = false;
            String rsmKey = LocalizationManager.GetValue("S_LibraryTabViewModelClientMediaMetadataText");
            // The session is reloaded from its saved XML file so the next view receives the stored
            // copy, not the in-memory object.
            String rsmFilename = Path.Combine(AppSettings.Instance.GetValue<String>("MEDIA_STORAGE_LOCATION"), ClientMediaMetadataUploading.SessionID + ".xml");
            RecordingSessionMetadata rsm = RecordingSessionMetadata.LoadFromFile<RecordingSessionMetadata>(rsmFilename);
            // The override key is a localized string, so it has to match the constructor parameter
            // name of the view model being created.
            var parameterOverrides = new Microsoft.Practices.Unity
                                         .ParameterOverrides
                                         {
                                             {
                                                 rsmKey, rsm
                                             },
                                         };

            // Storage usage only grows for uploads to Prinera's own storage; a Vimeo destination
            // gets neither the size update nor the delete.
            if (_uploadingToPrinera && _prineraDestination == "PRINERA")
            {
                // Update local storage usage to point to actual upload size
                ProductDefinition productDefinition = AppSettings.Instance.GetValue<ProductDefinition>("PRINERA_PRODUCT_DEFINITION");
                if (productDefinition != null)
                {
                    // Adds the size measured before the upload started; a completed upload of a
                    // 500 MB session adds 500 MB, whatever the server stored.
                    productDefinition.StorageUsed += _totalUploadFileSize;
                    AppSettings.Instance.Save();
                }
                // Remove content as configured
                if (AppSettings.Instance.GetValue<Boolean>("DELETE_UPLOADED"))
                {
                    ClientMediaMetadataUploading.DeleteResources();
                }
            }
            // Non-Prinera partners delete local files when configured but never touch the storage
            // usage.
            if (!_uploadingToPrinera)
            {
                // Remove content as configured
                if (AppSettings.Instance.GetValue<Boolean>("DELETE_UPLOADED"))
                {
                    ClientMediaMetadataUploading.DeleteResources();
                }
            }

            // Clean up references to the metadata
            UploadManager.Instance.RemoveSuccessful(ClientMediaMetadataUploading.SessionID);

            // This method can be used to create records for the metadata related to the media. 
            MainViewModel.Current.NavigateToView((int)ViewNavigationId.MediaUploadToPartnerSuccessView, parameterOverrides);
        }

        /// <summary>
        /// Can be reached from a timer tick or from the failed add, so the stop and flag changes
        /// must allow repeated calls.
        /// </summary>
        private void OnUploadError()
        {
            _uploadProgressTimer.Stop();
            // Marks the screen completed even on failure so the progress view is no longer shown
            // as uploading.
            IsUploadCompleted = true;
            IsCurrentlyUploading = false;
            MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView, null);
            AppComposer.Resolve<IMainViewModel>().ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error, LocalizationManager.GetValue("S_MediaUploadErrorTitle"), String.Format(LocalizationManager.GetValue("F_MediaUploadErrorMessage"), ClientMediaMetadataUploading.Title), 0, null);
        }

        #endregion Helper Methods

        #region Public Properties
        #region confirm window properties  & methods
        public ICommand CancelUploadCommand
        {
            get
            {
                if (_cancelUploadMediaCommand == null)
                {
                    _cancelUploadMediaCommand = new DelegateCommand(CancelUploadMedia, CanCancelUploadMedia);
                }
                return _cancelUploadMediaCommand;
            }

        }
        private Boolean CanCancelUploadMedia()
        {
            return true;
        }

        /// <summary>
        /// Cancels the currently upload
        /// </summary>
        private void CancelUploadMedia()
        {
            // Flags and timer are reset before the abort so no tick can report progress for a
            // session being cancelled.
            IsCurrentlyUploading = false;
            IsUploadCompleted = false;
            _uploadProgressTimer.Stop();
            if (UploadManager.Instance.IsUploading(ClientMediaMetadataUploading.SessionID))
            {
                UploadManager.Instance.Abort(ClientMediaMetadataUploading.SessionID);
            }
            // Cancel returns to the recording tab (0) while close returns to the Library tab.
            LaunchViewModel.AutoTabSelectedProperty = 0;
            MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView, null);
        }

        public ICommand CloseWindowCommand
        {
            get
            {
                if (_closeWindowCommand == null)
                {
                    _closeWindowCommand = new DelegateCommand(CloseWindow, CanCloseWindow);
                }
                return _closeWindowCommand;
            }

        }
        private Boolean CanCloseWindow()
        {
            return true;
        }

        /// <summary>
        /// Closes the currently upload progress window after deleting the progress bar
        /// </summary>
        private void CloseWindow()
        {
            _uploadProgressTimer.Stop();
            // Unlike cancel, closing leaves the upload running in the manager; only this view's
            // polling stops.
            LaunchViewModel.AutoTabSelectedProperty = (Int32)LaunchViewTabIndex.LibraryTab;
            MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView, null);
        }

        /// <summary>
        /// Destination text on the top
        /// </summary>
        public String UploadDestinationText
        {
            get { return _uploadDestinationText; }
            set
            {
                _uploadDestinationText = value;
                FirePropertyChangedEvent(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }




        /// <summary>
        /// Media upload progress in percentage
        /// </summary>
        public Int32 UploadProgressPct
        {
            get { return _uploadProgressPct; }
            set
            {
                _uploadProgressPct = value;
                FirePropertyChangedEvent(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Media upload progress string version
        /// </summary>
        public String UploadProgressPctText
        {
            get
            {
                // Always built from the percent field; the setter only raises the change so the
                // binding reads this again.
                return this._uploadProgressPct + LocalizationManager.GetValue("S_ClientMediaMetadataUploadProgressPctText");
            }
            set
            {
                FirePropertyChangedEvent(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Upload speed and remaining time to complete upload
        /// </summary>
        public String UploadCompleteTimeEstimateText
        {
            get { return _uploadCompleteTimeEstimateText; }
            set
            {
                _uploadCompleteTimeEstimateText = value;
                FirePropertyChangedEvent(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Displays remaining Recording time to user
        /// </summary>
        public String RecordingTimeText
        {
            get { return _recordindTimeText; }
            set
            {
                _recordindTimeText = value;
                FirePropertyChangedEvent(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Shows initial prepping text until upload starts
        /// </summary>
        public Boolean IsInitializingTransfer
        {
            get { return _isInitializingTransfer; }
            set
            {
                _isInitializingTransfer = value;
                FirePropertyChangedEvent(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }



        public Boolean IsUploadCompleted
        {
            get { return _isUploadCompleted; }
            set
            {
                _isUploadCompleted = value;
                FirePropertyChangedEvent(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

         public Boolean IsCurrentlyUploading
        {
            get { return _isCurrentlyUploading; }
            set
            {
                _isCurrentlyUploading = value;
                FirePropertyChangedEvent(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
         #endregion
        
        /// <summary>
        /// Current Video/Audio Metadata that is being uploaded
        /// </summary>
        private RecordingSessionMetadata ClientMediaMetadataUploading { get; set; }

        #endregion Public Properties

        /// <summary>
        /// Initializes the properties and message on the View
        /// </summary>
        private void Initialize()
        {
            MainViewModel.Current.TitleBarMessageText = LocalizationManager.GetValue("S_UploadProgress");
            // reset notification message queue
            MainViewModel.Current.ResetDoNotShowNotificationAgainList(ClientMediaMetadataUploading.SessionID);

            IsInitializingTransfer = true;

            // Duration is in seconds; Hours drops whole days, so 90061 s shows as 01:01:01.
            TimeSpan recordingTime = TimeSpan.FromSeconds(ClientMediaMetadataUploading.Duration);
            String doubleZeros = LocalizationManager.GetValue("S_DoubleZerosText");
            String collan = LocalizationManager.GetValue("S_CollanText");
            RecordingTimeText = recordingTime.Hours.ToString(doubleZeros) + collan + recordingTime.Minutes.ToString(doubleZeros) + collan + recordingTime.Seconds.ToString(doubleZeros);
        }

        /// <summary>
        /// Set remaining time to for upload to finish 
        /// </summary>
        /// <param name="uploadPerSec"></param>
        /// <param name="seconds"></param>
        private void SetUploadEstimatedTime(Double uploadPerSec, double seconds)
        {
            // If the speed is infinte we just don't update the UI until we've collected enough data.
            if (Double.IsPositiveInfinity(uploadPerSec))
            {
                return;
            }

            String space = LocalizationManager.GetValue("S_SpaceText");
            String doubleZeros = LocalizationManager.GetValue("S_DoubleZerosText");
            String collan = LocalizationManager.GetValue("S_CollanText");
            // As with the recording time, days are dropped, so an estimate over 24 hours wraps
            // around.
            TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
            String estimatedTimeLeaftInText = timeSpan.Hours.ToString(doubleZeros) + collan + timeSpan.Minutes.ToString(doubleZeros) + collan + timeSpan.Seconds.ToString(doubleZeros);
            // The result reads as speed per second, a comma, time left and the remaining text,
            // each part from localization.
            UploadCompleteTimeEstimateText =
                DataTransferSizeFormatterHelper.ConvertSize(uploadPerSec)
                + LocalizationManager.GetValue("S_BackwardSlashText")
                + LocalizationManager.GetValue("S_sLetterText")
                + LocalizationManager.GetValue("S_CommaText")
                + space + estimatedTimeLeaftInText
                + space + LocalizationManager.GetValue("S_MediaUploadProgressViewModelRemainingText")
                + LocalizationManager.GetValue("S_EllipsesText");
        }
    }
}
