/*
 * Backs the screen shown after a partner upload succeeds. The constructor stores the recording
 * metadata, and Initialize immediately fills the bindable properties from it: a localized
 * hours-minutes-seconds duration, a title cut to 50 characters, and the URL. Depending on the
 * partner, the URL is either exposed as its own property or passed into the title format. Closing
 * the screen writes Recording into LaunchViewModel's static tab index and then navigates to the
 * main launch view, so that view comes up on the Recording tab.
 */
using Prinera.Client.Commands;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.Views;
using Prinera.Contracts.Deployment;
using Prinera.Contracts.Metadata;
using Prinera.Utilities.Localization;
using Prinera.Utilities.Networking;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Prinera.Client.ViewModel
{
    public class PartnerUploadSuccessViewModel : ViewModelBase, IPartnerUploadSuccessViewModel
    {
        private ICommand _closeWindowCommand;
        private string _title;
        private string _uploadStatusText;
        private string _recordindDuration;
        private string _url;
        /// <summary>
        /// The close button is shown by default; nothing in this class changes it apart from the
        /// setter.
        /// </summary>
        private bool _shouldShowCloseButton = true;

        public PartnerUploadSuccessViewModel(RecordingSessionMetadata clientMediaMetadata)
        {
            this.ClientMediaMetadataDetails = clientMediaMetadata;
            // Must run after the metadata is stored, because Initialize reads
            // ClientMediaMetadataDetails for the duration, URL and title.
            this.Initialize();
        }

        public ICommand CloseWindowCommand
        {
            get { return _closeWindowCommand ?? (_closeWindowCommand = new DelegateCommand(CloseWindow, CanCloseWindow)); }
        }

        private bool CanCloseWindow()
        {
            return true;
        }

        private void CloseWindow()
        {
            // Written before navigating so that a LaunchViewModel built for the launch view
            // selects the Recording tab through SetDefaultTabSelected.
            LaunchViewModel.AutoTabSelectedProperty = (int)LaunchViewTabIndex.RecordingTab;
            MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView, null);
        }

        #region Public Properties

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public string UploadStatusText
        {
            get { return _uploadStatusText; }
            set
            {
                _uploadStatusText = value;
                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public string URL
        {
            get { return _url; }
            set
            {
                _url = value;
                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public string RecordingDuration
        {
            get { return _recordindDuration; }
            set
            {
                _recordindDuration = value;
                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        #endregion Public Properties

        #region Local Properties

        private RecordingSessionMetadata ClientMediaMetadataDetails { get; set; }

        #endregion Local Properties

        #region Private methods

        private void Initialize()
        {
            MainViewModel.Current.TitleBarMessageText = LocalizationManager.GetValue("S_PartnerUploadSuccess");
            MainViewModel.Current.ShouldShowCloseButton = true;

            // Duration is read as seconds; for example, 3725 gives Hours 1, Minutes 2 and Seconds
            // 5. TimeSpan.Hours runs only 0 to 23, so 90000 seconds (25 hours) shows an hour part
            // of 1.
            TimeSpan timespan = TimeSpan.FromSeconds(ClientMediaMetadataDetails.Duration);
            string doubleZerosText = LocalizationManager.GetValue("S_DoubleZerosText");
            string collanText = LocalizationManager.GetValue("S_CollanText");
            // Each part is formatted with the localized numeric format string and joined with the
            // localized separator.
            this.RecordingDuration = timespan.Hours.ToString(doubleZerosText) + collanText + timespan.Minutes.ToString(doubleZerosText) + collanText + timespan.Seconds.ToString(doubleZerosText);

            var partner = new DeploymentSettings().Partner;
            // For these two partners the URL is bound on its own and the title holds only the
            // media name. Other partners get a null URL, and the link is passed as a second format
            // argument, which appears only if the localized format contains a {1} placeholder.
            if (partner == PartnerNames.Blackboard || partner == PartnerNames.GlobalScholar)
            {
                URL = this.ClientMediaMetadataDetails.URL;
                Title = string.Format(LocalizationManager.GetValue("F_MediaSharingViewTitle"), GetMediaTitle());
            }
            else
            {
                URL = null;
                Title = string.Format(LocalizationManager.GetValue("F_MediaSharingViewTitle"), GetMediaTitle(), this.ClientMediaMetadataDetails.URL);
            }

            // The offline warning is shown without stopping anything; all properties above are
            // already filled.
            if (!ConnectionStatus.IsAvailable)
            {
                var noInternetConMessage = LocalizationManager.GetValue("S_NoInternetConnection");
                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Warning, noInternetConMessage, noInternetConMessage, 0);
            }
        }

        #region Localization

        public bool ShouldShowCloseButton
        {
            set
            {
                _shouldShowCloseButton = value;
                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
            get
            {
                return _shouldShowCloseButton;
            }
        }

        #endregion Localization

        private string GetMediaTitle()
        {
            // Titles longer than 50 characters keep their first 50 characters plus a localized
            // ellipsis, so a 60-character title becomes 50 characters and the ellipsis, while a
            // title of exactly 50 characters is returned unchanged.
            if (ClientMediaMetadataDetails.Title.Length > 50)
                return ClientMediaMetadataDetails.Title.Substring(0, 50) + LocalizationManager.GetValue("S_EllipsesText");
            else
                return ClientMediaMetadataDetails.Title;
        }

        #endregion Private methods
    }
}
