/*
 * Drives the screen-capture options step: it lists the machine's displays, tracks which one is
 * chosen and whether to record the full screen or a region, and routes to the next view.
 * Construction fills ScreenCollection from the Windows Forms screen list, naming each screen from
 * monitor info where that is available, and makes the first screen the current choice. Choosing a
 * screen writes its zero-based index into the RecordScreenOptions. The record and select-area
 * commands then hand those options on under the parameter name "options", with FullScreen set to
 * true or false. Cancel resets the controller's selected screen and returns to the launch view.
 */
using Prinera.Client.Commands;
using Prinera.Client.Model;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.Views;
using Prinera.Utilities.General;
using Prinera.Utilities.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WinForm = System.Windows.Forms;

namespace Prinera.Client.ViewModel
{
    internal class ScreenCaptureOptionsViewModel : 
        ViewModelBase, 
        IScreenCaptureOptionsViewModel
    {
        #region data members
        private readonly RecordScreenOptions _options;
        private ICommand _screenRecordCommand;
        private ICommand _screenCancelCommand;
        private ICommand _selectAreaToRecordCommand;
        /// <summary>
        /// The current screen choice. Its 1-based ScreenNumber maps to the 0-based
        /// _options.Monitor.
        /// </summary>
        private ScreensManager _screenManager;
        private ScreenRecordingAreaType _screenRecordingArea;
        private Boolean _isScreensListVisible;
        private Boolean _isMonitorsVisible;
        private Boolean _isFullScreenToRecord;
        private Boolean _isSelectAreaToRecord;
        #endregion data members

        public ScreenCaptureOptionsViewModel(RecordScreenOptions options)
        {
            _options = options;
            Initialize();
        }

        #region public properties
        public ICommand RecordScreenCommand
        {
            get
            {
                if (_screenRecordCommand == null)
                {
                    _screenRecordCommand = new DelegateCommand(RecordMedia, CanRecordMedia);
                }
                return _screenRecordCommand;
            }
        }
        private bool CanRecordMedia()
        {
            return true;
        }
        private void RecordMedia()
        {
            // Full-screen recording skips area selection and goes straight to the recording view
            // on the current monitor.
            _options.FullScreen = true;
            MainViewModel.Current.NavigateToView((int)ViewNavigationId.ScreenRecordingView, new Microsoft.Practices.Unity.ParameterOverrides { { "options", _options } });
        }
        /// <summary>
        /// Commando to handle navigation to Cancel
        /// </summary>
        public ICommand CancelScreenCaptureOptionsCommand
        {
            get
            {
                if (_screenCancelCommand == null)
                {
                    _screenCancelCommand = new DelegateCommand(CancelScreenCaptureOptions, CanCancelScreenCaptureOptions);
                }
                return _screenCancelCommand;
            }
        }
        private bool CanCancelScreenCaptureOptions()
        {
            return true;
        }
        private void CancelScreenCaptureOptions()
        {
            // Clears the media controller's screen choice back to 0, the same reset Initialize
            // performs.
            MainViewModel.Current.MediaControllerInstance.SelectedScreenNumber = 0;
            MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView, null);
        }

        public ICommand SelectAreaToRecordCommand
        {
            get
            {
                if (_selectAreaToRecordCommand == null)
                {
                    _selectAreaToRecordCommand = new DelegateCommand(SelectScreenArea, CanSelectScreenArea);
                }
                return _selectAreaToRecordCommand;
            }
        }
        private bool CanSelectScreenArea()
        {
            return true;
        }

        private void SelectScreenArea()
        {
            // Area recording first passes through the area-capture view, which fills Start and End
            // in the options and then moves on to recording.
            _options.FullScreen = false;
            MainViewModel.Current.NavigateToView((int)ViewNavigationId.ScreenAreaCaptureView, new Microsoft.Practices.Unity.ParameterOverrides { { "options", _options } });

        }

        public Boolean IsScreensListVisible
        {
            get { return _isScreensListVisible; }
            set
            {
                // Notifies only on a real change. ScreenRecordingArea, by contrast, notifies on
                // every set.
                if (_isScreensListVisible != value)
                {
                    _isScreensListVisible = value;
                    FirePropertyChangedEvent(System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        public Boolean IsMonitorsVisible
        {
            get { return _isMonitorsVisible; }
            set
            {
                if (_isMonitorsVisible != value)
                {
                    _isMonitorsVisible = value;
                    FirePropertyChangedEvent(System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        public ScreenRecordingAreaType ScreenRecordingArea
        {
            get { return _screenRecordingArea; }
            set
            {
                _screenRecordingArea = value;
                // Keeps the two flags mutually exclusive: FullScreen selects full-screen
                // recording, and any other value selects area recording.
                if(_screenRecordingArea == ScreenRecordingAreaType.FullScreen)
                {
                    IsFullScreenToRecord = true;
                    IsSelectAreaToRecord = false;
                }
                else
                {
                    IsFullScreenToRecord = false;
                    IsSelectAreaToRecord = true;
                }
                FirePropertyChangedEvent(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        public ScreensManager ScreenManager
        {
            get { return _screenManager; }
            set
            {
                if (_screenManager != value)
                {
                    if(_screenManager != null)
                    {
                        _screenManager = value;
                        if (value != null)
                        {
                            // ScreenNumber counts from 1 while Monitor counts from 0, so choosing
                            // screen 2 stores Monitor 1.
                            _options.Monitor = value.ScreenNumber -1;
                        }
                        FirePropertyChangedEvent(System.Reflection.MethodBase.GetCurrentMethod().Name);
                    }
                   
                }
            }
        }

        public ObservableCollection<ScreensManager> ScreenCollection { get; set; }

        public Boolean IsFullScreenToRecord
        {
            get { return _isFullScreenToRecord; }
            set
            {
                if (_isFullScreenToRecord != value)
                {
                    _isFullScreenToRecord = value;
                    FirePropertyChangedEvent(System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        public Boolean IsSelectAreaToRecord
        {
            get { return _isSelectAreaToRecord; }
            set
            {
                if (_isSelectAreaToRecord != value)
                {
                    _isSelectAreaToRecord = value;
                    FirePropertyChangedEvent(System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
        }
        #endregion public properties

        #region private helpers
        /// <summary>
        /// initialize screen summery
        /// </summary>
        private void Initialize()
        {
            MainViewModel.Current.TitleBarMessageText = LocalizationManager.GetValue("S_ScreenCaptureOptions");
            AddScreens();
            // Defaults the UI to full-screen recording. The ScreenRecordingArea value itself is
            // left unchanged.
            IsFullScreenToRecord = true;
            // Writes to the object the field refers to rather than going through the ScreenManager
            // property. As a result, no change event fires and _options.Monitor is not touched.
            _screenManager.ScreenNumber = 1;
            MainViewModel.Current.MediaControllerInstance.SelectedScreenNumber = 0;
        }

        /// <summary>
        /// Add current and connected screens in the machine
        /// </summary>
        private void AddScreens()
        {            
            if(ScreenCollection == null)
                ScreenCollection = new ObservableCollection<ScreensManager>();

            Dictionary<string, SystemDisplays.MonitorInfo> monitors;
            try
            {
                // Keys monitor details by GDI device name so they can be matched against
                // Screen.DeviceName below. A duplicate name or a failure in GetMonitors ends in
                // the catch, which leaves an empty dictionary.
                monitors = SystemDisplays.GetMonitors().ToDictionary(x => x.GdiName);
            }
            catch (Exception)
            {
                // Fallback on empty dictionary, if we fail to retrieve monitor info
                monitors = new Dictionary<string, SystemDisplays.MonitorInfo>();
            }

            var screensList = WinForm.Screen.AllScreens.Select((x, index) =>
            {
                SystemDisplays.MonitorInfo monitorInfo;
                // Screen numbers are 1-based positions in the order of Screen.AllScreens.
                var screenNumber = index + 1;
                // A non-empty friendly name wins. Otherwise the localized primary or plain display
                // label is formatted with the number; for example, a non-primary second screen
                // with no monitor info gets the RecordingOptions_Display text with 2.
                var screenName = monitors.TryGetValue(x.DeviceName, out monitorInfo) && !string.IsNullOrEmpty(monitorInfo.FriendlyName)
                                ? monitorInfo.FriendlyName
                                : string.Format(LocalizationManager.GetValue(x.Primary ? "RecordingOptions_DisplayPrimary" : "RecordingOptions_Display"), screenNumber);

                return new ScreensManager
                {
                    ScreenNumber = screenNumber,
                    ScreenName = screenName
                };
            }).ToArray();

            foreach (var item in screensList)
            {
                ScreenCollection.Add(item);
            }

            // Assigned to the field directly, so the ScreenManager setter and its Monitor update
            // are bypassed.
            _screenManager = ScreenCollection[0];
            // Three or fewer screens use the monitors display, while four or more switch to the
            // screens list. For example, 4 screens set IsScreensListVisible to true and
            // IsMonitorsVisible to false.
            if (screensList.Length > 3)
            {
                IsMonitorsVisible = false;
                IsScreensListVisible = true;
            }
            else
            {
                IsScreensListVisible = false;
                IsMonitorsVisible = true;
            }
        }
        #endregion private helpers
    }
}
