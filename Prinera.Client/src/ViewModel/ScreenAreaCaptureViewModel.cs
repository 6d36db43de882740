/*
 * Backs the screen-area selection step of screen recording. It receives the recording options,
 * points the media controller at the chosen monitor, and then waits for the view to report a
 * finished drag through OnAreaSelectionCompleted. A large enough selection is written into the
 * options and passed on to the recording view. A selection that is too small, or one not
 * completed, sends the user back to the capture options view with an error notification. Both the
 * cancel and completion paths raise OnScreenAreaSelectWindowClose before navigating, so its
 * listener can close the selection window.
 */
using Prinera.Client.Commands;
using Prinera.Client.Model;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.Views;
using Prinera.Contracts;
using Prinera.Utilities.Localization;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using Point = System.Drawing.Point;

namespace Prinera.Client.ViewModel
{
    public class ScreenAreaCaptureViewModel : ViewModelBase, IScreenAreaCaptureViewModel
    {

        #region data members
        private readonly RecordScreenOptions _options;
        private ICommand _cancelScreenAreaSelectionCommand;
        /// <summary>
        /// Minimum span on each axis. Both width and height must be strictly greater, so a side of
        /// exactly 100 is rejected.
        /// </summary>
        const int _selectMinRegion = 100;
        /// <summary>
        /// Holds the DontShowAgain value as loaded at construction. OnAreaSelectionCompleted
        /// compares against it so the settings are saved only when the value actually changed.
        /// </summary>
        private Boolean _oldDontShowAgain;
        #endregion data memebers
        public event EventHandler<EventArgs> OnScreenAreaSelectWindowClose;
        #region constructor
        public ScreenAreaCaptureViewModel(RecordScreenOptions options)
        {
            _options = options;
            // Mirrors the options' monitor into the media controller while the area is selected;
            // cancelling resets it to 0.
            MainViewModel.Current.MediaControllerInstance.SelectedScreenNumber = _options.Monitor;
            DontShowAgain = AppSettings.Instance.GetValue<Boolean>("APP_DONT_SCREEN_AREA_MSG");
            _oldDontShowAgain = DontShowAgain;
            Initialize();
        }
        #endregion constructor

        #region private helpers
        private void Initialize()
        {
            MainViewModel.Current.IsModelessNotificationShown = false;
            MainViewModel.Current.TitleBarMessageText = LocalizationManager.GetValue("S_SelectArea");
            MainViewModel.Current.ShouldShowCloseButton = false;
        }
        #endregion private helpers

        #region public properties

        public ICommand CancelScreenAreaSelectionCommand
        {
            get
            {
                if (_cancelScreenAreaSelectionCommand == null)
                {
                    _cancelScreenAreaSelectionCommand = new DelegateCommand(CancelScreenAreaSelection, CanCancelScreenAreaSelection);
                }
                return _cancelScreenAreaSelectionCommand;
            }
        }
        private bool CanCancelScreenAreaSelection()
        {
            return true;
        }
        private void CancelScreenAreaSelection()
        {
            // Close dummy window
            if (OnScreenAreaSelectWindowClose != null)
            {
                // With no subscriber nothing is raised, and navigation still happens.
                OnScreenAreaSelectWindowClose(this, new EventArgs());
            }
            MainViewModel.Current.MediaControllerInstance.SelectedScreenNumber = 0;
            MainViewModel.Current.NavigateToView((int)ViewNavigationId.ScreenCaptureOptionsView, null);
        }
        public Point StartLocation { get; set; }
        public Point EndLocation { get; set; }
        public void OnAreaSelectionCompleted(Boolean isSelectionComplete, Point startPoint, Point endPoint)
        {
            // The setting is persisted here whether or not the selection succeeded, but it is not
            // persisted on cancel.
            if (DontShowAgain != _oldDontShowAgain)
            {
                AppSettings.Instance["APP_DONT_SCREEN_AREA_MSG"] = DontShowAgain;
                AppSettings.Instance.Save();
            }
            // Close dummy window
            if (OnScreenAreaSelectWindowClose != null)
            {
                OnScreenAreaSelectWindowClose(this, new EventArgs());
            }

            if (isSelectionComplete)
            {
                // Set the area to be recorded and navigate to start recording.
                StartLocation = startPoint;
                EndLocation = endPoint;

                // Width and height are signed differences, so a drag toward the upper left gives
                // negative values and fails the check. Example: start (10,20) and end (160,90)
                // give 150 by 70, which is rejected because 70 is not above 100.
                Int32 width = EndLocation.X - StartLocation.X;
                Int32 height = EndLocation.Y - StartLocation.Y;

                //Validate Width and Height
                if (width > _selectMinRegion && height > _selectMinRegion)
                {
                    _options.Start = StartLocation;
                    _options.End = EndLocation;
                    MainViewModel.Current.NavigateToView((int)ViewNavigationId.ScreenRecordingView, new Microsoft.Practices.Unity.ParameterOverrides { { "options", _options } });
                }
                else
                {
                    // Restores and shows the main window, then returns to the options view with
                    // the same options object so the user can retry.
                    MainWindow.MainWindowInstance.WindowState = WindowState.Normal;
                    MainWindow.MainWindowInstance.Show();
                    MainViewModel.Current.NavigateToView((int)ViewNavigationId.ScreenCaptureOptionsView, new Microsoft.Practices.Unity.ParameterOverrides { { "options", _options } });
                    AppComposer.Resolve<IMainViewModel>().ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error, LocalizationManager.GetValue("S_InvalidSelection"), LocalizationManager.GetValue("S_InvalidSelectionMessage"), 0, null);
                }
            }
            else
            {
                // An incomplete selection gets the multi-monitor message rather than the too-small
                // one.
                MainWindow.MainWindowInstance.WindowState = WindowState.Normal;
                MainWindow.MainWindowInstance.Show();
                MainViewModel.Current.NavigateToView((int)ViewNavigationId.ScreenCaptureOptionsView, new Microsoft.Practices.Unity.ParameterOverrides { { "options", _options } });
                AppComposer.Resolve<IMainViewModel>().ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error, LocalizationManager.GetValue("S_InvalidSelection"), LocalizationManager.GetValue("S_InvalidMultiMonitorSelectionMessage"), 0, null);
            }
        }

        /// <summary>
        /// Reads through to the options, so it reports whatever monitor index was set before
        /// navigation here.
        /// </summary>
        public Int32 MonitorIndex
        {
            get { return _options.Monitor; }
        }

        /// <summary>
        /// Loaded from APP_DONT_SCREEN_AREA_MSG at construction and written back only from
        /// OnAreaSelectionCompleted.
        /// </summary>
        public Boolean DontShowAgain { get; set; }
        #endregion public properties
    }
}
