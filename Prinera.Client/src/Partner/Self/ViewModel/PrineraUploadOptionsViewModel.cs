/*
 * Backs the upload-options screen for one recorded session: it holds the session's metadata, lets
 * the user pick a privacy option and an upload destination, and offers commands to upload, save,
 * cancel or trim. The constructor builds four privacy options, picks a starting option by product
 * SKU, and subscribes to main-window closing and connection-status changes. Most properties read
 * and write keys in the metadata's ExtensionData dictionary, so the view and later screens share
 * that one store. Upload and save run title validation and then privacy validation before
 * persisting and navigating away. Each command that writes the metadata also detaches the
 * window-closing handler, so a later close does not save again.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting;
using System.Windows;
using System.Windows.Input;
using Prinera.Client.Commands;
using Prinera.Client.Flows;
using Prinera.Client.Model;
using Prinera.Client.ViewModel;
using Prinera.Client.ViewModel.Base;
using Prinera.ClientServerShared.MediaService;
using Prinera.ClientServerShared.ProductService;
using Prinera.ClientServerShared.ProductService.DataContracts;
using Prinera.ClientServerShared.Utilities;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Metadata;
using Prinera.Utilities;
using Prinera.Utilities.Localization;
using Prinera.Utilities.Networking;
using Prinera.Utilities.UI;
using Microsoft.Practices.Unity;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.Views;
using MethodInvoker = System.Windows.Forms.MethodInvoker;

namespace Prinera.Client.Partner.Self.ViewModel
{
    public class PrineraUploadOptionsViewModel : ViewModelBase, IPrineraUploadOptionsViewModel
    {
        /// <summary>
        /// Raised with EventArgs.Empty by ResetFocusForTrimView, just before TrimMedia hides the
        /// main window and starts the edit flow.
        /// </summary>
        public event EventHandler<EventArgs> ResetFocus;

        #region Fields

        /// <summary>
        /// Compared against "PRINERA", "VIMEO" and "YOUTUBE" in the UploadDestination setter and in
        /// CanUploadMedia; any other value is handled like PRINERA.
        /// </summary>
        private string _uploadDestination;
        VimeoOptions vimeo;
        YoutubeOptions _youtube;

        ICommand _uploadMediaCommand;
        ICommand _cancelUploadMediaCommand;
        ICommand _saveMediaMetadataCommand;
        ICommand _trimMediaCommand;

        /// <summary>
        /// Fixed at four entries in the order OwnerOnly, Private, Unlisted, CompanyEmployeesOnly.
        /// GetPrivacyObectInList returns indexes into this list, so SelectedPrivacyOption needs the
        /// stored privacy value to be one of these four.
        /// </summary>
        readonly ObservableCollection<PrivacyOption> _privacyOptions;
        private string _toolTipText;
        /// <summary>
        /// CheckInternetConnection sets this flag and the next one together in both of its
        /// branches, so they stay opposite.
        /// </summary>
        private bool _isConnectedToInternet;
        private bool _isNotConnectedToInternet;
        /// <summary>
        /// Backs IsMediaUploaded and is recomputed each time UploadDestination is assigned.
        /// </summary>
        private bool _isMediaUploaded;
        #endregion

        #region Methods

        /// <summary>
        /// On main-window close, the full SaveMediaMetadata path runs, including validation, the
        /// server update for uploaded media, and navigation to the launch view.
        /// </summary>
        private void CurrentWindowClosing(object sender, EventArgs args)
        {
            SaveMediaMetadata();
        }
        #endregion

        #region Constructors

        public PrineraUploadOptionsViewModel(RecordingSessionMetadata clientMediaMetadata)
        {
            try
            {
                // Assigned first because the privacy-option setter, the destination setter and the
                // Vimeo and Youtube options all read or write this metadata.
                ClientMediaMetadataToUpload = clientMediaMetadata;
                // Removed again by upload, save, cancel and trim once they write the metadata.
                MainViewModel.Current.MainWindowClosing += CurrentWindowClosing;
                // Sets both connection flags and the tooltip before the view binds to them.
                CheckInternetConnection();

                // Each option gets its enabled flag from the current SKU in
                // GetPrivacyOptionObject, so the list is built once per view model.
                _privacyOptions = new ObservableCollection<PrivacyOption>
                                      {
                                          GetPrivacyOptionObject(MediaPrivacyType.OwnerOnly),
                                          GetPrivacyOptionObject(MediaPrivacyType.Private),
                                          GetPrivacyOptionObject(MediaPrivacyType.Unlisted),
                                          GetPrivacyOptionObject(MediaPrivacyType.CompanyEmployeesOnly)
                                      };

                var definition = AppSettings.Instance.GetValue<ProductFeatureDefinition>("PRINERA_PRODUCT_DEFINITION");
                // Free always starts on Unlisted, the only option CheckMediaPrivacy accepts for
                // Free. SKUs other than Free and Pro keep whatever privacy the metadata already
                // holds.
                if (definition.CurrentProductSku == ProductSku.Free)
                {
                    SelectedPrivacyOption = _privacyOptions[GetPrivacyObectInList(MediaPrivacyType.Unlisted)];
                }
                else if (definition.CurrentProductSku == ProductSku.Pro)
                {
                    // For Pro the stored privacy is kept only if it is OwnerOnly or Unlisted, the
                    // two values CheckMediaPrivacy allows for Pro; a stored Private or
                    // CompanyEmployeesOnly becomes Unlisted.
                    var privacyType = ClientMediaMetadataToUpload.ExtensionData.GetValue<MediaPrivacyType>("Privacy");

                    if (privacyType != MediaPrivacyType.OwnerOnly && privacyType != MediaPrivacyType.Unlisted)
                    {
                        SelectedPrivacyOption = _privacyOptions[GetPrivacyObectInList(MediaPrivacyType.Unlisted)];
                    }
                    else
                    {
                        SelectedPrivacyOption = _privacyOptions[GetPrivacyObectInList(privacyType)];
                    }
                }

                // Later connection changes rerun CheckInternetConnection through
                // OnAvailabilityChanged.
                WireEvents();

                MainViewModel.Current.TitleBarMessageText = LocalizationManager.GetValue("S_UploadOptions");

                // Both option objects receive the same metadata instance and the same product
                // definition read above.
                Vimeo = new VimeoOptions(clientMediaMetadata, definition);
                Youtube = new YoutubeOptions(clientMediaMetadata, definition);
                // Assigned after Vimeo is built, because the setter reads Vimeo.FeatureDisabled
                // when the destination is VIMEO. PRINERA is the starting destination.
                UploadDestination = "PRINERA";
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Properties
        public ICommand UploadMediaCommand
        {
            // Created lazily and cached. CheckInternetConnection calls
            // CommandManager.InvalidateRequerySuggested after every connection check, so
            // CanUploadMedia is asked again when connectivity changes.
            get { return _uploadMediaCommand ?? (_uploadMediaCommand = new DelegateCommand(UploadMedia, CanUploadMedia)); }
        }

        #region ICommand Methods
        bool CanUploadMedia()
        {
            // VIMEO needs both Vimeo.AllowUpload and a connection, YOUTUBE is never enabled, and
            // PRINERA or any other value needs only a connection.
            if (UploadDestination == "VIMEO")
                return Vimeo.AllowUpload && IsConnectedToInternet;
            else if (UploadDestination == "YOUTUBE")
                return false;
            else
                return IsConnectedToInternet;
        }

        void UploadMedia()
        {
            // Only its Partner value is used, to decide whether the free-version block below
            // applies.
            var deploymentSettings = new DeploymentSettings();

            var definition = AppSettings.Instance.GetValue<ProductFeatureDefinition>("PRINERA_PRODUCT_DEFINITION");

            // Free on the Prinera partner is blocked before any validation and only gets the purchase
            // message, shown for 10.
            if (deploymentSettings.Partner == Prinera.Contracts.Deployment.PartnerNames.Prinera && definition.CurrentProductSku == ProductSku.Free)
            {
                // The same localized string is passed as both the title and the message.
                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error,
                                           LocalizationManager.GetValue("S_Buy_From_freeversion_Text"),
                                           LocalizationManager.GetValue("S_Buy_From_freeversion_Text"),
                                           10);
                return;
            }

            else
            {
                // ValidateContent returns true on failure and has already shown its notification,
                // so true means stop here.
                if (ValidateContent())
                    return;

                bool dataValid;
                // On invalid privacy CheckMediaPrivacy has already notified the user; the closing
                // handler stays attached and nothing is saved.
                CheckMediaPrivacy(out dataValid);

                if (!dataValid)
                {
                    return;
                }

                // MediaMetadata returns ClientMediaMetadataToUpload, so both lines write the
                // destination into the same dictionary.
                MediaMetadata.ExtensionData["PRINERA_UPLOAD_DEST"] = UploadDestination;
                ClientMediaMetadataToUpload.ExtensionData["PRINERA_UPLOAD_DEST"] = UploadDestination;

                // Saved before the file check, so the chosen destination is stored even when the
                // file is missing and no upload starts.
                MainViewModel.Current.MediaControllerInstance.SaveMediaMetadata(MediaMetadata);
                MainViewModel.Current.MainWindowClosing -= CurrentWindowClosing;
                // The inner First finds the ID of the first recording that is not ClosedCaption;
                // the outer First returns the first recording with that ID. Either call throws
                // InvalidOperationException when nothing matches, for example when a session holds
                // only caption tracks.
                var filePath = ClientMediaMetadataToUpload.Recordings.First(x => x.ID == ClientMediaMetadataToUpload.Recordings.First(y => y.MediaType != MediaType.ClosedCaption).ID).GetFullFilePath();
                var fileToUpload = new FileInfo(filePath);

                if (fileToUpload.Exists)
                {
                    // The localized string supplies the parameter name under which the metadata is
                    // passed to the progress view through Unity's ParameterOverrides.
                    string parameterName = LocalizationManager.GetValue("S_LibraryTabViewModelClientMediaMetadataText");

                    ParameterOverrides parameters = new ParameterOverrides
                                                    {
                                                        {parameterName, ClientMediaMetadataToUpload}
                                                    };

                    MainViewModel.Current.NavigateToView((int)ViewNavigationId.MediaUploadProgressView, parameters);

                }

                else
                {
                    // The recording file is gone. The metadata is already saved and the closing
                    // handler detached, and the user stays on this screen.
                    MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error,
                                           LocalizationManager.GetValue("S_Title"),
                                           LocalizationManager.GetValue("S_UploadingDeletedMedia"),
                                           0);
                }
            }
        }

        public ICommand SaveMediaMetadataCommand
        {
            get { return _saveMediaMetadataCommand ?? (_saveMediaMetadataCommand = new DelegateCommand(SaveMediaMetadata, CanSaveMediaMetadata)); }
        }

        bool CanSaveMediaMetadata()
        {

            return true;
        }

        void SaveMediaMetadata()
        {
            // This check runs outside the try, so a blank title returns without detaching the
            // closing handler and without navigating.
            if (ValidateContent())
                return;

            // Initialized because the finally block reads it. An exception thrown after privacy
            // validation leaves it true, so the error is shown and the screen still navigates to
            // the library.
            bool dataValid = true;

            try
            {

                CheckMediaPrivacy(out dataValid);

                if (!dataValid)
                {
                    return;
                }

                // Media already on the server needs more than a local save. The code checks
                // connectivity, saves locally, then pushes the metadata through
                // IUpdateMetadata.Update, and turns any nonzero error code into a ServerException.
                if (ClientMediaMetadataToUpload.UploadStatus == UploadState.Uploaded)
                {
                    var internetCheckSuccess = Networking.CheckInternetConnectionUsingWininet();

                    if (!internetCheckSuccess)
                    {
                        // Thrown so the catch below shows it as a notification, like any other
                        // failure in this block.
                        throw new WebException(LocalizationManager.GetValue("S_InternetConnectivityError"));
                    }

                    MainViewModel.Current.MediaControllerInstance.SaveMediaMetadata(MediaMetadata);
                    var errorCode = AppComposer.Resolve<IUpdateMetadata>().Update(MediaMetadata);

                    // The message is built from localized pieces, with the numeric error code
                    // placed between the two bracket strings.
                    if (errorCode != 0)
                    {
                        throw new ServerException(
                            LocalizationManager.GetValue("S_ServerErrorSavingMetadata") +
                            LocalizationManager.GetValue("S_FullStopText") +
                            LocalizationManager.GetValue("S_SpaceText") +
                            LocalizationManager.GetValue("S_OpenCurveBracketText") +
                            errorCode +
                            LocalizationManager.GetValue("S_CloseCurveBracketText")
                        );
                    }
                }
                else if (ClientMediaMetadataToUpload.UploadStatus == UploadState.NotUploaded)
                {
                    // Media not yet uploaded is only saved locally. Any other upload state saves
                    // nothing in this method.
                    MainViewModel.Current.MediaControllerInstance.SaveMediaMetadata(MediaMetadata);
                }


            }

            catch (Exception ex)
            {
                // The exception's own message is shown as the notification text.
                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error,
                                           LocalizationManager.GetValue("S_ErrorEditingMedia"),
                                           ex.Message,
                                           0);
            }

            finally
            {

                // Runs after success, after a caught error, and after failed privacy validation
                // alike.
                MainViewModel.Current.MainWindowClosing -= CurrentWindowClosing;

                // Navigation to the library tab happens on success and also after a caught error;
                // only failed privacy validation keeps the user on this screen.
                if (dataValid)
                {
                    LaunchViewModel.AutoTabSelectedProperty = (int)LaunchViewTabIndex.LibraryTab;

                    MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView, null);
                }
            }
        }
        /// <summary>
        /// Returns true when validation failed, and callers return early on true. Only the title is
        /// checked: null or empty fails, while a title made of spaces passes.
        /// </summary>
        private bool ValidateContent()
        {
            var validationFailed = string.IsNullOrEmpty(MediaMetadata.Title);
            if (validationFailed)
            {
                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error,
                                                               LocalizationManager.GetValue("S_ErrorEditingMedia"),
                                                               LocalizationManager.GetValue("S_TitleCannotBeLeftBlank"),
                                                               10);
            }
            return validationFailed;
        }

        /// <summary>
        /// Reports through the out parameter and shows at most one notification. Free allows only
        /// Unlisted, Pro allows Unlisted or OwnerOnly, and other SKUs allow any option. Private
        /// must also pass the email-list checks.
        /// </summary>
        private void CheckMediaPrivacy(out bool privacyDataIsValid)
        {
            ProductFeatureDefinition definition = AppSettings.Instance.GetValue<ProductFeatureDefinition>("PRINERA_PRODUCT_DEFINITION");
            // Set to true first, so SKUs other than Free and Pro pass the SKU check whatever
            // option is selected.
            privacyDataIsValid = true;
            if (definition.CurrentProductSku == ProductSku.Free)
            {
                privacyDataIsValid = SelectedPrivacyOption.PrivacyOptionEnum == MediaPrivacyType.Unlisted;

            }
            else if (definition.CurrentProductSku == ProductSku.Pro)
            {
                privacyDataIsValid = SelectedPrivacyOption.PrivacyOptionEnum == MediaPrivacyType.Unlisted || SelectedPrivacyOption.PrivacyOptionEnum == MediaPrivacyType.OwnerOnly;
            }

            if (!privacyDataIsValid)
            {
                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error,
                                                               LocalizationManager.GetValue("S_ErrorEditingMedia"),
                                                               LocalizationManager.GetValue("S_PrivacyOptionNotAvailableForCurrentProductSku"),
                                                               10);
            }

            else if (SelectedPrivacyOption.PrivacyOptionEnum == MediaPrivacyType.Private)
            {
                // A missing or empty email list is rejected for Private, with its own message.
                if (string.IsNullOrEmpty(ClientMediaMetadataToUpload.ExtensionData.GetValue<string>("AllowedEmails")))
                {
                    MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error,
                                                               LocalizationManager.GetValue("S_ErrorEditingMedia"),
                                                               LocalizationManager.GetValue("S_EmptyEmailAddressError"),
                                                               10);

                    privacyDataIsValid = false;
                }

                else
                {
                    var emails = ClientMediaMetadataToUpload.ExtensionData.GetValue<string>("AllowedEmails").Split(',');

                    foreach (var item in emails)
                    {
                        if (!DataValidation.IsValidEmail(item.ToLower().Trim()))
                        {
                            privacyDataIsValid = false;

                            MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error,
                                                             LocalizationManager.GetValue("S_ErrorEditingMedia"),
                                                             LocalizationManager.GetValue("S_InvalidEmailAddresses"),
                                                             10);

                            // Stops at the first bad address, so only one notification appears
                            // however many entries fail.
                            break;
                        }
                    }
                }


            }
        }

        public ICommand CancelUploadCommand
        {
            get { return _cancelUploadMediaCommand ?? (_cancelUploadMediaCommand = new DelegateCommand(CancelUploadMedia, CanCancelUploadMedia)); }
        }

        bool CanCancelUploadMedia()
        {

            return true;
        }

        void CancelUploadMedia()
        {
            // Cancel saves the metadata without any validation, so edits made on this screen are
            // kept, and then returns to the library tab.
            MainViewModel.Current.MediaControllerInstance.SaveMediaMetadata(MediaMetadata);
            MainViewModel.Current.MainWindowClosing -= CurrentWindowClosing;

            LaunchViewModel.AutoTabSelectedProperty = (int)LaunchViewTabIndex.LibraryTab;

            MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView, null);
        }

        public ICommand TrimMediaCommand
        {
            get { return _trimMediaCommand ?? (_trimMediaCommand = new DelegateCommand(TrimMedia, CanTrimMedia)); }
        }

        bool CanTrimMedia()
        {
            return true;
        }

        void TrimMedia()
        {
            // Only the title is validated before trimming; privacy is not checked on this path.
            if (ValidateContent())
                return;

            // Raised before the window is hidden, while the view still has focus to reset.
            ResetFocusForTrimView();

            Application.Current.MainWindow.Visibility = Visibility.Hidden;
            // Saved so the edit flow starts from the metadata as currently edited on this screen.
            MainViewModel.Current.MediaControllerInstance.SaveMediaMetadata(MediaMetadata);
            MainViewModel.Current.IsModelessNotificationShown = false;
            // Detached before the flow starts, so closing the main window afterwards no longer
            // saves from this view model.
            MainViewModel.Current.MainWindowClosing -= CurrentWindowClosing;

            var editFlowItem = EditFlowItem.CreateFlow(MediaMetadata);
            editFlowItem.Activate();
        }

        #endregion

        public RecordingSessionMetadata MediaMetadata
        {
            get { return ClientMediaMetadataToUpload; }
            // The setter ignores its value and only raises a property-changed event; the getter
            // always returns the metadata passed to the constructor.
            set { FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public string AllowedEmails
        {
            // Read by CheckMediaPrivacy under the same key and cleared by the
            // SelectedPrivacyOption setter whenever the selection is not treated as private.
            get { return ClientMediaMetadataToUpload.ExtensionData.GetValue<string>("AllowedEmails"); }
            set
            {
                ClientMediaMetadataToUpload.ExtensionData["AllowedEmails"] = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public string RecordingTimeText
        {
            get
            {
                // Duration is read as seconds and split into parts. For example, 3725 seconds
                // gives hours 1, minutes 2 and seconds 5, each formatted with the localized format
                // string and joined by the localized separator. TimeSpan.Hours wraps at 24, so a
                // duration of a day or more loses its days.
                var timeSpan = TimeSpan.FromSeconds(ClientMediaMetadataToUpload.Duration);

                var doubleZerosString = LocalizationManager.GetValue("S_DoubleZerosText");
                var colonString = LocalizationManager.GetValue("S_CollanText");

                var recordingTimeText = timeSpan.Hours.ToString(doubleZerosString) + colonString + timeSpan.Minutes.ToString(doubleZerosString) + colonString + timeSpan.Seconds.ToString(doubleZerosString);

                return recordingTimeText;
            }
            set { FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public string ToolTipText
        {
            get { return _toolTipText; }

            set
            {
                _toolTipText = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool IsConnectedToInternet
        {
            get
            {
                return _isConnectedToInternet;
            }
            // Also drives ToolTipText, which is cleared when connected and set to the
            // no-connection message otherwise.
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
            get
            {
                return _isNotConnectedToInternet;
            }
            set
            {
                _isNotConnectedToInternet = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool IsMediaUploaded
        {
            get
            {
                return _isMediaUploaded;
            }
            set
            {
                _isMediaUploaded = value;
                // Two notifications are raised because IsMediaNotUploaded has no setter and is
                // derived from the same field.
                FirePropertyChangedEvent("IsMediaUploaded");
                FirePropertyChangedEvent("IsMediaNotUploaded");
            }
        }

        public bool IsMediaNotUploaded
        {
            get
            {
                return !_isMediaUploaded;
            }
        }

        public MediaExpirationType SelectedMediaExpirationType
        {
            get
            {
                // Stored in ExtensionData under the MediaExpiration key, so it persists with the
                // metadata.
                return ClientMediaMetadataToUpload.ExtensionData.GetValue<MediaExpirationType>("MediaExpiration");
            }
            set
            {
                ClientMediaMetadataToUpload.ExtensionData["MediaExpiration"] = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }
        public bool IsNotProductBusinessSku
        {
            get
            {
                ProductFeatureDefinition definition = AppSettings.Instance.GetValue<ProductFeatureDefinition>("PRINERA_PRODUCT_DEFINITION");
                // True only when connected and the SKU is none of Business, Edu and Enterprise.
                // For example, Pro while offline gives false, and Free while online gives true.
                // The value is recomputed on each read.
                return !IsNotConnectedToInternet && (definition.CurrentProductSku != ProductSku.Business
                        && definition.CurrentProductSku != ProductSku.Edu && definition.CurrentProductSku != ProductSku.Enterprise);
            }
            set
            {
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public string ProductSkuMessage
        {
            get
            {
                // Free gets the purchase text, Pro gets the upgrade text, and every other SKU gets
                // an empty string.
                var definition = AppSettings.Instance.GetValue<ProductFeatureDefinition>("PRINERA_PRODUCT_DEFINITION");

                if (definition.CurrentProductSku == ProductSku.Free)
                {
                    return LocalizationManager.GetValue("S_Buy_From_freeversion_Text");
                }

                else if (definition.CurrentProductSku == ProductSku.Pro)
                {
                    return LocalizationManager.GetValue("S_Upgrade_Pro_Text");
                }

                return string.Empty;
            }
            set
            {
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public string ProductSkuButtonText
        {
            get
            {
                var definition = AppSettings.Instance.GetValue<ProductFeatureDefinition>("PRINERA_PRODUCT_DEFINITION");

                // Free and Pro get the same fixed button text, and every other SKU gets an empty
                // string.
                if (definition.CurrentProductSku == ProductSku.Free)
                {
                    return "Buy Now!";
                }

                else if (definition.CurrentProductSku == ProductSku.Pro)
                {
                    return "Buy Now!";
                }

                return string.Empty;
            }
            set
            {
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool ShowMediaPrivacyOptions
        {
            get
            {
                var definition = AppSettings.Instance.GetValue<ProductFeatureDefinition>("PRINERA_PRODUCT_DEFINITION");

                // A definition without ClientFeature shows the privacy options by default.
                return definition.ClientFeature == null ? true : definition.ClientFeature.ShowMediaPrivacyOptions;
            }
            set
            {
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool IsPrivatePrivacyOption
        {
            get
            {
                var definition = AppSettings.Instance.GetValue<ProductFeatureDefinition>("PRINERA_PRODUCT_DEFINITION");

                var privacyType = ClientMediaMetadataToUpload.ExtensionData.GetValue<MediaPrivacyType>("Privacy");

                // Computed from the stored privacy value, not from anything assigned: true only
                // for Private on Business, Edu or Enterprise while privacy options are shown.
                return (privacyType == MediaPrivacyType.Private && (
                                                                    definition.CurrentProductSku == ProductSku.Business ||
                                                                    definition.CurrentProductSku == ProductSku.Edu ||
                                                                    definition.CurrentProductSku == ProductSku.Enterprise)
                                                                    ) && ShowMediaPrivacyOptions;
            }
            set
            {
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public PrivacyOption SelectedPrivacyOption
        {
            get
            {
                try
                {
                    // Looked up from the stored privacy on every read, so the returned object is
                    // always one of the four list entries. A stored value outside the list makes
                    // GetPrivacyObectInList throw, and the catch rethrows it unchanged.
                    return _privacyOptions[GetPrivacyObectInList(ClientMediaMetadataToUpload.ExtensionData.GetValue<MediaPrivacyType>("Privacy"))];
                }
                catch (Exception)
                {
                    throw;
                }
            }

            set
            {
                // Written first because the IsPrivatePrivacyOption getter on the next lines reads
                // the stored value back; value must not be null.
                ClientMediaMetadataToUpload.ExtensionData["Privacy"] = value.PrivacyOptionEnum;
                // The IsPrivatePrivacyOption setter ignores the boolean and only raises its change
                // event. The check below re-reads the getter, so on Pro, choosing Private
                // evaluates to false and AllowedEmails is cleared.
                IsPrivatePrivacyOption = value.PrivacyOptionEnum == MediaPrivacyType.Private;

                if (!IsPrivatePrivacyOption)
                {
                    ClientMediaMetadataToUpload.ExtensionData["AllowedEmails"] = string.Empty;
                }

                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public ObservableCollection<PrivacyOption> SelectedMediaPrivacyTypeList
        {
            // Returns the fixed list built in the constructor; the setter ignores its value.
            get { return _privacyOptions; }
            set
            {
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public string UploadDestination
        {
            get { return _uploadDestination; }
            set
            {
                // Assigning the destination recomputes IsMediaUploaded for it.
                _uploadDestination = value;
                if (_uploadDestination == "VIMEO")
                {
                    // VIMEO counts as uploaded when the Vimeo feature is disabled or a Vimeo URL
                    // is already stored; with the feature enabled and no URL it is false.
                    IsMediaUploaded = Vimeo.FeatureDisabled || !string.IsNullOrEmpty(ClientMediaMetadataToUpload.ExtensionData.GetValue<string>("PRINERA_VIMEO_URL"));
                }
                else if (_uploadDestination == "YOUTUBE")
                {
                    // YOUTUBE always counts as uploaded.
                    IsMediaUploaded = true;
                }
                else
                {
                    // For the PRINERA destination the media counts as uploaded once the recording
                    // has a URL.
                    IsMediaUploaded = !string.IsNullOrEmpty(ClientMediaMetadataToUpload.URL);
                }

                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }
        public VimeoOptions Vimeo
        {
            get { return vimeo; }
            set { vimeo = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public YoutubeOptions Youtube
        {
            get { return _youtube; }
            set { _youtube = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }
        #endregion

        /// <summary>
        /// The one metadata instance that every property and command reads and writes; it is
        /// assigned only in the constructor.
        /// </summary>
        private RecordingSessionMetadata ClientMediaMetadataToUpload { get; set; }

        /// <summary>
        /// Linear search that returns the list index of the option with the given privacy value,
        /// for example 2 for Unlisted. If no option matches, it throws InvalidOperationException
        /// with a localized message.
        /// </summary>
        private int GetPrivacyObectInList(MediaPrivacyType privacy)
        {
            for (int i = 0; i < _privacyOptions.Count; i++)
            {
                if (_privacyOptions[i].PrivacyOptionEnum == privacy)
                {
                    return i;
                }
            }
            string message = LocalizationManager.GetValue("S_MediaMetadataUploadOptionsViewModelCantFindPrivacyOptionText");
            throw new InvalidOperationException(message);
        }


        /// <summary>
        /// Builds one option with a localized name and an enabled flag taken from the SKU.
        /// OwnerOnly is enabled for Pro, Business, Edu and Enterprise. Private and
        /// CompanyEmployeesOnly are enabled only for Business, Edu and Enterprise. Unlisted leaves
        /// IsPrivacyOptionEnabled at its default, and an unknown type returns null.
        /// </summary>
        private PrivacyOption GetPrivacyOptionObject(MediaPrivacyType privacyType)
        {
            var definition = AppSettings.Instance.GetValue<ProductFeatureDefinition>("PRINERA_PRODUCT_DEFINITION");

            switch (privacyType)
            {
                case MediaPrivacyType.OwnerOnly:
                    return new PrivacyOption
                    {
                        PrivacyOptionEnum = MediaPrivacyType.OwnerOnly,
                        PrivacyOptionName = LocalizationManager.GetValue("S_PrivacyOptionOnlyMe"),
                        IsPrivacyOptionEnabled = (definition.CurrentProductSku == ProductSku.Business
                                                  || definition.CurrentProductSku == ProductSku.Edu
                                                  || definition.CurrentProductSku == ProductSku.Enterprise)
                                                 || definition.CurrentProductSku == ProductSku.Pro ? true : false
                    };

                case MediaPrivacyType.Private:
                    return new PrivacyOption
                    {
                        PrivacyOptionEnum = MediaPrivacyType.Private,
                        PrivacyOptionName = LocalizationManager.GetValue("S_PrivacyOptionPrivate"),
                        IsPrivacyOptionEnabled = (definition.CurrentProductSku == ProductSku.Business
                                                  || definition.CurrentProductSku == ProductSku.Edu) ||
                                                 definition.CurrentProductSku == ProductSku.Enterprise

                                                 ? true : false
                    };

                case MediaPrivacyType.Unlisted:
                    return new PrivacyOption
                    {
                        PrivacyOptionEnum = MediaPrivacyType.Unlisted,
                        PrivacyOptionName = LocalizationManager.GetValue("S_PrivacyOptionUnlisted"),
                    };

                case MediaPrivacyType.CompanyEmployeesOnly:
                    return new PrivacyOption
                    {
                        PrivacyOptionEnum = MediaPrivacyType.CompanyEmployeesOnly,
                        PrivacyOptionName = definition.CurrentProductSku == ProductSku.Edu ? LocalizationManager.GetValue("S_PrivacyOptionMySchool") : LocalizationManager.GetValue("S_PrivacyOptionCompanyEmployeesOnly"),
                        IsPrivacyOptionEnabled = (definition.CurrentProductSku == ProductSku.Business
                                                  || definition.CurrentProductSku == ProductSku.Edu)
                                                 || definition.CurrentProductSku == ProductSku.Enterprise ? true : false
                    };

                default:
                    return null;
            }
        }

        /// <summary>
        /// Adds the file size to the storage already used and compares the total with the limit
        /// inclusively: used 900 plus a file of 100 against a limit of 1000 returns true. Any
        /// exception is shown as a notification and yields false; for example, FileInfo.Length
        /// throws FileNotFoundException for a missing file.
        /// </summary>
        private bool CanStoreMediaInServer(FileInfo fileInfo)
        {
            try
            {
                var definition = AppSettings.Instance.GetValue<ProductFeatureDefinition>("PRINERA_PRODUCT_DEFINITION");
                var totalStorage = definition.StorageUsed + fileInfo.Length;

                if (totalStorage <= definition.StorageLimit)
                {
                    return true;
                }

            }

            catch (Exception ex)
            {
                var errorMessage = LocalizationManager.GetValue("S_ErrorEditingMedia");

                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error,
                                       errorMessage,
                                       ex.Message,
                                       0);
            }

            return false;
        }

        private void OnAvailabilityChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            // Apart from this null check, the event arguments are not used; the status is read
            // again from its sources.
            if (e == null) throw new ArgumentNullException("e");

            CheckInternetConnection();
        }

        private void CheckInternetConnection()
        {
            // Counts as connected when either ConnectionStatus reports availability or the main
            // view model already reports a connection.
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

            // InvalidateRequerySuggested makes WPF ask commands for CanExecute again, so the
            // upload command reflects the new connection state.
            MethodInvoker methodInvoker = CommandManager.InvalidateRequerySuggested;
            UIAccessHelper.SafeInvoke(methodInvoker);
        }

        private void ResetFocusForTrimView()
        {
            // Copied to a local before the null check, so a handler removed between the check and
            // the call does not lead to a null invocation.
            EventHandler<EventArgs> handler = ResetFocus;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void WireEvents()
        {
            // Called once from the constructor; every availability change then reruns
            // CheckInternetConnection.
            ConnectionStatus.AvailabilityChanged += OnAvailabilityChanged;
        }
    }
}
