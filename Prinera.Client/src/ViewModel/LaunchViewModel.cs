/*
 * Drives the launch screen's tabs and configures the shared main view model's title bar, close
 * button and sign-out button when it is constructed. The static AutoTabSelectedProperty is the
 * hand-off point between screens: other view models, such as the upload-success screen, write a
 * tab index into it before navigating here, and SetDefaultTabSelected turns that index into one
 * selected-tab flag on the new instance. The tab command records each selection in the same
 * static. When the library tab is chosen while online and before metadata has been fetched, it
 * shows a modal progress notification and uploads pending metadata XML files on a thread-pool
 * thread.
 */
using Prinera.Contracts;
using Prinera.Contracts.Deployment;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Interfaces.Info;
using Prinera.Client.Commands;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.Utilities.Localization;
using Prinera.Utilities.Networking;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Prinera.Client.ViewModel
{
    public class LaunchViewModel : ViewModelBase, ILaunchViewModel
    {
        #region Variables
        
        ICommand _controlLoadedCommand;
        ICommand _tabSelectedCommand;
        bool _isRecordingTabSelected;
        bool _isLibraryTabSelected;
        bool _isSettingsTabSelected;
        bool _isHelpTabSelected;
        bool _isHelpTabVisible;
        /// <summary>
        /// Resolved again on every library-tab selection and left null if resolution throws; the
        /// background metadata work item reads this field.
        /// </summary>
        ILibrarySync _syncInterface;

        #endregion Variables
        public LaunchViewModel()
        {
            MainViewModel.Current.TitleBarMessageTextRaw = LocalizationManager.GetValue<string>("S_ProductLogo_TitleText");
            MainViewModel.Current.ShouldShowCloseButton = true;
            // Ixnelix deployments never show sign-out; open authentication under the Prinera
            // partner also hides it below.
            MainViewModel.Current.ShouldShowSignoutButton = AppComposer.Resolve<IInformation>().ExtensionInfo().Partner == "Ixnelix" ? false : true;
            // Runs after the partner check above, so it can only turn the sign-out button off,
            // never back on.
            if (AppSettings.Instance["Authentication_Type"].ToString() == "Open" && ((new DeploymentSettings()).Partner == PartnerNames.Prinera))
                MainViewModel.Current.ShouldShowSignoutButton = false;

            MainViewModel.Current.RecordingOpacity = 1.0f;
            // The flag is set through the property so that a change notification is raised.
            this.IsHelpTabVisible = true;

            // By default Recording tab will be selected
            SetDefaultTabSelected();
        }

        #region Public Properties

        public ICommand ControlLoadedCommand
        {
            get { return _controlLoadedCommand ?? (_controlLoadedCommand = new DelegateCommand(ControlLoaded, CanDoControlLoaded)); }
        }

        private bool CanDoControlLoaded()
        {
            return true;
        }

        private void ControlLoaded()
        {
            // Only the static is reset to Recording; this instance's selection flags stay as the
            // constructor set them, and the reset affects the next LaunchViewModel to read the
            // static.
            LaunchViewModel.AutoTabSelectedProperty = (int)LaunchViewTabIndex.RecordingTab;
        }

        public ICommand TabSelectedCommand
        {
            get { return _tabSelectedCommand ?? (_tabSelectedCommand = new DelegateCommand<LaunchViewTabIndex>(SelectTabCommand, CanDoSelectTab)); }
        }

        private bool CanDoSelectTab(LaunchViewTabIndex launchViewTabIndex)
        {
            return true;
        }

        private void SelectTabCommand(LaunchViewTabIndex launchViewTabIndex)
        {
            // Only the shared static is written here; none of the Is...TabSelected flags are
            // changed by this command.
            LaunchViewModel.AutoTabSelectedProperty = (int)launchViewTabIndex;

            if (launchViewTabIndex == LaunchViewTabIndex.LibraryTab)
            {
                // A failed resolution is swallowed, so the library tab still opens, just without
                // any metadata update.
                try
                {
                    _syncInterface = AppComposer.Resolve<ILibrarySync>();
                }
                catch (Exception)
                {
                    _syncInterface = null;
                }

                if (_syncInterface != null)
                {
                    // When offline, nothing runs and the fetch flag stays false, so the next
                    // library selection made while online tries again.
                    if (ConnectionStatus.IsAvailable && !MainViewModel.Current.MediaControllerInstance.IsMediaMetaDataFetchCompleted)
                    {
                        DirectoryInfo directoryInfo = new DirectoryInfo(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"));
                        FileInfo[] metaFiles = directoryInfo.GetFiles("*.xml"); // Get all the media meta data files which are not sent to server.

                        // With no XML files the fetch flag also stays false, so the directory is
                        // scanned again on the next library selection.
                        if (metaFiles.Length > 0)
                        {
                            // Trim control will be locked for meta data update.
                            MainViewModel.Current.MediaControllerInstance.IsMediaMetaDataFetchCompleted = true;
                            // Both controller flags are set before the modal is shown and the work
                            // is queued, so a repeat library selection made while the upload is
                            // still running skips this block.
                            MainViewModel.Current.MediaControllerInstance.IsLibraryTabUpdateProgress = true;
                            var modalEventArg = new UserInteractionEventArg()
                            {
                                UserInteractionType = UserInteractionEventArg.InteractionType.TrimMediaProgressControl,
                                Message = LocalizationManager.GetValue("S_MetadataUpdateProgressText")
                            };
                            MainViewModel.Current.ShowModalNotification(modalEventArg);

                            // Queued to the thread pool so the UI thread returns at once while the
                            // modal stays up; the lambda reads the _syncInterface field when it
                            // runs instead of a copy taken at this point.
                            ThreadPool.QueueUserWorkItem(new WaitCallback((a) =>
                            {
                                MainViewModel.Current.MediaControllerInstance.UpdateMediaMetaDataFromServer(_syncInterface, metaFiles);
                            }));
                        }
                    }
                }
            }
        }

        public bool IsHelpTabVisible
        {
            get { return _isHelpTabVisible; }
            set
            {
                _isHelpTabVisible = value;
                // GetCurrentMethod().Name here is the accessor name set_IsHelpTabVisible; mapping
                // that name to the property is left to FirePropertyChangedEvent, and the same
                // applies to every setter below.
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        public bool IsRecordingTabSelected
        {
            get { return _isRecordingTabSelected; }
            set
            {
                _isRecordingTabSelected = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        public bool IsLibraryTabSelected
        {
            get { return _isLibraryTabSelected; }
            set
            {
                _isLibraryTabSelected = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        public bool IsSettingsTabSelected
        {
            get { return _isSettingsTabSelected; }
            set
            {
                _isSettingsTabSelected = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        public bool IsHelpTabSelected
        {
            get { return _isHelpTabSelected; }
            set
            {
                _isHelpTabSelected = value;
                FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Static, so it is shared by all instances and outlives them; ControlLoaded,
        /// SelectTabCommand and PartnerUploadSuccessViewModel.CloseWindow write it, and
        /// SetDefaultTabSelected reads it.
        /// </summary>
        public static int AutoTabSelectedProperty { get; set; }

        #endregion Public Properties

        /// <summary>
        /// Sets exactly one flag true and clears none, so on a fresh instance, where all flags
        /// start false, only one tab is selected; for example, when the static holds SettingsTab,
        /// only IsSettingsTabSelected becomes true.
        /// </summary>
        public void SetDefaultTabSelected()
        {
            if (LaunchViewModel.AutoTabSelectedProperty == (int)LaunchViewTabIndex.RecordingTab)
            {
                IsRecordingTabSelected = true;
            } 
            else if (LaunchViewModel.AutoTabSelectedProperty == (int)LaunchViewTabIndex.LibraryTab)
            {
                IsLibraryTabSelected = true;
            }
            else if (LaunchViewModel.AutoTabSelectedProperty == (int)LaunchViewTabIndex.SettingsTab)
            {
                IsSettingsTabSelected = true;
            }
            else
            {
                // Help is the fallback for any value that matches none of the three tabs above.
                IsHelpTabSelected = true;
            }
        }
    }
}
