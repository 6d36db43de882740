namespace Prinera.Client.ViewModel
{
    using Prinera.Client.Commands;
    using Prinera.Client.Model.Upload;
    using Prinera.Client.Utilities;
    using Prinera.Client.ViewModel.Abstraction;
    using Prinera.Client.ViewModel.Base;
    using Prinera.Client.ViewModel.MultiVideo;
    using Prinera.Client.ViewModel.MultiVideo.RecordingOptions;
    using Prinera.Contracts;
    using Prinera.UI.Core.MediaManager;
    using Prinera.Utilities;
    using Prinera.Utilities.Localization;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Timers;
    using System.Windows.Input;

    using WinForms = System.Windows.Forms;

    /// <summary>
    /// ViewModel for the camera settings window.
    /// </summary>
    public class SettingsViewModel : ViewModelBase, ISettingsViewModel
    {
        /// <summary>
        /// The available microphones.
        /// </summary>
        private ObservableCollection<KeyValuePair<int, string>> _microphones;

        /// <summary>
        /// WebCamview.
        /// </summary>
        private WebcamOption _webcam;

        /// <summary>
        /// Index of the currently selected microphone.
        /// </summary>
        private int _selectedMicrophoneIndex = -1;

        /// <summary>
        /// timer while previewing..
        /// </summary>
        private Timer _volumeTimer;

        /// <summary>
        /// Current audio level..
        /// </summary>
        private int _currentAudioLevel = -1;

        /// <summary>
        /// ture is preview in on.
        /// </summary>
        private bool _isPreviewing;

        /// <summary>
        /// true if device devices temporarily changed.
        /// </summary>
        private bool _deviceListDirty = true;

        /// <summary>
        /// device detection helper.
        /// </summary>
        private IDeviceDetectionHelper _deviceDetection;

        bool _isVisible;
        bool _hqScreenRecording;
        bool _deleteMediaAfterUpload;
        bool _baselineMode;
        string _mediaLocation;
        bool _mixAudio;
        bool allowAudioMixing;
        bool enableSystemAudio;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsViewModel"/> class.
        /// </summary>
        public SettingsViewModel()
        {
            // Device notifications are registered for the life of this instance; Cleanup
            // unregisters them.
            _deviceDetection = AppComposer.Resolve<Prinera.UI.Core.MediaManager.IDeviceDetectionHelper>();
            _deviceDetection.OnDeviceArrived += this.OnDeviceChange;
            _deviceDetection.OnDeviceRemoved += this.OnDeviceChange;
            _deviceDetection.RegisterDeviceNotification();

            this.Preview = new MultiWebcamPreviewViewModel() { Cameras = new ObservableCollection<System.Windows.Controls.Control>() };

            this.Webcam = new WebcamOption(this.Preview)
            {
                ShowCaption = false,
                AutoAdjustAspect = false
            };
            this.Webcam.Notify += (sender, arg) => MainViewModel.Current.ShowModelessNotification(arg.TypeOfModelessNotification, arg.Message, arg.Message, arg.AutoCloseTimeoutSecs);
            // 1.33 is a 4:3 frame.
            this.Webcam.PreviewControl.AspectRatio = 1.33;
            DeploymentSettings ds = new DeploymentSettings();
            // Audio mixing is offered only for the listed partner deployments; every other
            // deployment hides it.
            switch (ds.Partner)
            {
                case Contracts.Deployment.PartnerNames.Calnelix:
                case Contracts.Deployment.PartnerNames.NorreNia:
                case Contracts.Deployment.PartnerNames.Melnefen:
                    AllowAudioMixing = true;
                    break;
                default:
                    AllowAudioMixing = false;
                    break;
            }
            EnableSystemAudio = true;
            // Audio codec does not work on windows 7 login (which has a version of 6.1)
            // Disable audio mixing for Windows 7
            Version osVersion = Environment.OSVersion.Version;
            // Windows 7 reports OS version 6.1.
            if (osVersion.Major == 6 && osVersion.Minor == 1)
            {
                EnableSystemAudio = false;
            }
        }

        /// <summary>
        /// view for camera preview.
        /// </summary>
        public MultiWebcamPreviewViewModel Preview { get; set; }

        /// <summary>
        /// Gets or sets the microphones.
        /// </summary>
        /// <value>
        /// The microphones.
        /// </value>
        public ObservableCollection<System.Collections.Generic.KeyValuePair<int, string>> Microphones
        {
            get
            {
                return _microphones;
            }

            set
            {
                _microphones = value;
                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Gets or sets the web cam.
        /// </summary>
        /// <value>
        /// The web cam.
        /// </value>
        public WebcamOption Webcam
        {
            get
            {
                return _webcam;
            }

            set
            {
                _webcam = value;
                this.FirePropertyChangedEvent("Webcam");
            }
        }

        /// <summary>
        /// Gets or sets the index of the selected microphone.
        /// </summary>
        /// <value>
        /// The index of the selected microphone.
        /// </value>
        public int SelectedMicrophoneIndex
        {
            get
            {
                return _selectedMicrophoneIndex;
            }

            set
            {
                // Changing the microphone while previewing restarts the preview so voice preview
                // runs on the new device. The state is read first because StopPreview clears
                // _isPreviewing.
                var isPreviewing = _isPreviewing;
                if (isPreviewing)
                {
                    this.StopPreview();
                }

                _selectedMicrophoneIndex = value;

                if (isPreviewing)
                {
                    this.StartPreview();
                }

                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Baseline mode is visible.
        /// </summary>
        public bool ShowBaselineMode
        {
            get
            {
                // Baseline mode is offered only when not running in a remote desktop session.
                return !System.Windows.Forms.SystemInformation.TerminalServerSession;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether HQ screen recording in enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if HQ screen recording in enabled; otherwise, <c>false</c>.
        /// </value>
        public bool HQScreenRecording
        {
            get
            {
                return _hqScreenRecording;
            }

            set
            {
                _hqScreenRecording = value;
                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to delete recorded media after upload.
        /// </summary>
        /// <value>
        /// <c>true</c> to delete recorded media after upload; otherwise, <c>false</c>.
        /// </value>
        public bool DeleteMediaAfterUpload
        {
            get
            {
                return _deleteMediaAfterUpload;
            }

            set
            {
                _deleteMediaAfterUpload = value;
                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to record baseline video only.
        /// </summary>
        /// <value>
        /// <c>true</c> to record baseline video only; otherwise, <c>false</c>.
        /// </value>
        public bool BaselineMode
        {
            get
            {
                return _baselineMode;
            }

            set
            {
                _baselineMode = value;
                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Gets or sets the default media storage location.
        /// </summary>
        /// <value>
        /// The default media storage location.
        /// </value>
        public string MediaLocation
        {
            get
            {
                return _mediaLocation;
            }

            set
            {
                _mediaLocation = value;
                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Gets the camera resolution tooltip.
        /// </summary>
        /// <value>
        /// The camera resolution tooltip.
        /// </value>
        public string CameraResolutionTooltip
        {
            get
            {
                return LocalizationManager.GetValue("S_CameraResolutionTooltip");
            }
        }

        /// <summary>
        /// Gets the screen resolution tooltip.
        /// </summary>
        /// <value>
        /// The screen resolution tooltip.
        /// </value>
        public string ScreenResolutionTooltip
        {
            get
            {
                return LocalizationManager.GetValue("S_ScreenResolutionTooltip");
            }
        }

        /// <summary>
        /// Gets or sets the current level of the recording audio previewer.
        /// </summary>
        /// <value>
        /// The current audio level.
        /// </value>
        public int CurrentAudioLevel
        {
            get
            {
                return _currentAudioLevel;
            }

            set
            {
                _currentAudioLevel = value;
                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to mix audio.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [mix audio]; otherwise, <c>false</c>.
        /// </value>
        public bool MixAudio
        {
            get
            {
                return _mixAudio;
            }

            set
            {
                _mixAudio = value;
                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether audio mixing is allowed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow audio mixing]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowAudioMixing
        {
            get
            {
                return allowAudioMixing;
            }

            set
            {
                allowAudioMixing = value;
                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether system audio is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enable system audio]; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// Audio codec does not work on windows 7 login
        /// (which has a version of 6.1) Disable mixing for Windows 7.
        /// </remarks>
        public bool EnableSystemAudio
        {
            get
            {
                return enableSystemAudio;
            }

            set
            {
                enableSystemAudio = value;
                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Gets the save settings command.
        /// </summary>
        /// <value>
        /// The save settings command.
        /// </value>
        public ICommand Save
        {
            get
            {
                // A new command object is returned on each get.
                return new DelegateCommand(SaveSettings);
            }
        }

        /// <summary>
        /// Handles the Click event of the SaveSettings control.
        /// </summary>
        private void SaveSettings()
        {
            AppSettings.Instance["MV_CAM_1"] = this.Webcam.Webcam != null ? this.Webcam.Webcam.Name : string.Empty;
            // Resolution index -2 is stored when no resolution is selected; on load any negative
            // index turns advanced resolutions off, and only -1 turns DefaultHighQuality on.
            AppSettings.Instance["MV_CAM_1_RES"] = this.Webcam.SelectedResolution != null ? this.Webcam.SelectedResolution.Index : -2;
            AppSettings.Instance["MV_CAM_1_RES_STR"] = this.Webcam.SelectedResolution != null ? this.Webcam.SelectedResolution.Stream : 0;
            // First() throws if SelectedMicrophoneIndex matches no key in Microphones;
            // SetAudioVideoDevices always selects a key from the current list, so saving is only
            // valid after devices have been loaded.
            AppSettings.Instance["PREF_MIC"] = this.Microphones.First(x => x.Key == this.SelectedMicrophoneIndex).Value;
            AppSettings.Instance["MIX_AUDIO"] = MixAudio;
            AppSettings.Instance["SCREEN_RESOLUTION"] = this.HQScreenRecording ? 1 : 0;
            AppSettings.Instance["MEDIA_STORAGE_LOCATION"] = this.MediaLocation;
            AppSettings.Instance["USE_BASELINE"] = this.BaselineMode;
            AppSettings.Instance["DELETE_UPLOADED"] = this.DeleteMediaAfterUpload;

            AppSettings.Instance.Save();

            // show confirmation..
            MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Information, LocalizationManager.GetValue("S_SettingsSavedTitle"), string.Format(LocalizationManager.GetValue("F_SettingsSavedMessage"), LocalizationManager.GetValue("S_ProductName")), 4);
            // RefreshUI is reset before navigating, so only the first save after a folder change
            // triggers the navigation.
            if (RefreshUI)
            {
                RefreshUI = false;
                MainViewModel.Current.NavigateToView(17);
            }
        }

        /// <summary>
        /// Gets the browse command.
        /// </summary>
        /// <value>
        /// The browse command.
        /// </value>
        public ICommand Browse
        {
            get
            {
                return new DelegateCommand(BrowseAndSelect);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }

            set
            {
                // Hiding stops the preview before the flag is cleared. Showing refreshes device
                // lists before the preview starts, so the preview uses the current camera and
                // microphone selection. No property change is raised here.
                if (!value)
                {
                    StopPreview();
                    _isVisible = false;
                }
                else
                {
                    // Refresh runs while _isVisible is still false, so a device change arriving
                    // during the reload does not start a nested Refresh from OnDeviceChange.
                    this.Refresh();
                    _isVisible = true;
                    this.StartPreview();
                }
            }
        }

        /// <summary>
        /// Gets or sets the preview handle.
        /// </summary>
        /// <value>
        /// The preview handle.
        /// </value>
        public IntPtr PreviewHandle { get; set; }

        /// <summary>
        /// Gets a value indicating whether to refresh the UI.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [refresh interface]; otherwise, <c>false</c>.
        /// </value>
        public bool RefreshUI { get; private set; }

        /// <summary>
        /// Cleanups this instance.
        /// </summary>
        public void Cleanup()
        {
            if (_deviceDetection != null)
            {
                _deviceDetection.UnRegisterDevices();
                _deviceDetection = null;
            }
        }

        /// <summary>
        /// Loads from settings.
        /// </summary>
        public void LoadFromSettings()
        {
            // get device info..
            this.SetAudioVideoDevices();
            this.DeleteMediaAfterUpload = AppSettings.Instance.GetValue<bool>("DELETE_UPLOADED");
            this.BaselineMode = AppSettings.Instance.GetValue<bool>("USE_BASELINE");
            this.MediaLocation = AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION");
            // SetAudioVideoDevices runs first so the device lists exist before the saved values
            // are applied.
            this.MixAudio = AppSettings.Instance.GetValue<bool>("MIX_AUDIO");
        }

        /// <summary>
        /// Starts the audio/video preview.
        /// </summary>
        public void StartPreview()
        {
            // A new timer is created on every call, so StartPreview should be paired with
            // StopPreview. A second start without a stop leaves the earlier timer running with no
            // reference to it.
            _isPreviewing = true;
           
            // also, start a timer to drive the audio bar..
            _volumeTimer = new Timer(500);
            // Elapsed is raised on a thread pool thread, so CurrentAudioLevel and its change
            // notification are set off the UI thread every 500 ms.
            _volumeTimer.Elapsed += (sender, args) =>
                {
                    CurrentAudioLevel = RecordingDeviceManager.VolumeLevel;
                };
            _volumeTimer.Start();

            // start web cam
            if (this.Webcam.Webcam != null && this.Webcam.Webcam.DeviceIndex >= 0)
            {
                this.Webcam.StartPreview();
            }

            // start audio view
            if (this.SelectedMicrophoneIndex >= -1)
            {
                RecordingDeviceManager.StartVoicePreview(this.SelectedMicrophoneIndex);
            }
        }

        /// <summary>
        /// Stops the audio/video preview.
        /// </summary>
        public void StopPreview()
        {
            _isPreviewing = false;
            
            // The timer is stopped, disposed and nulled, so calling StopPreview again, or before
            // any start, does nothing to it.
            if (_volumeTimer != null)
            {
                _volumeTimer.Stop();
                _volumeTimer.Dispose();
                _volumeTimer = null;
            }

            // stop web cam
            if (this.Webcam.Webcam != null && this.Webcam.Webcam.DeviceIndex >= 0)
            {
                this.Webcam.StopPreview();
            }

            // stop audio view
            if (this.SelectedMicrophoneIndex >= -1)
            {
                RecordingDeviceManager.StopVoicePreview();
            }
        }

        /// <summary>
        /// Refresh device lists.
        /// </summary>
        public void Refresh()
        {
            // if no state change, get away..
            if (!_deviceListDirty)
            {
                return;
            }

            // re-scan devices..
            this.LoadFromSettings();

            _deviceListDirty = false;
        }

        /// <summary>
        /// Called when device changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="deviceNotificationEventArgs">The <see cref="Prinera.UI.Core.MediaManager.DeviceNotificationEventArgs" /> instance containing the event data.</param>
        private void OnDeviceChange(object sender, Prinera.UI.Core.MediaManager.DeviceNotificationEventArgs deviceNotificationEventArgs)
        {
            // mark dirty..
            _deviceListDirty = true;

            // if visible, refresh..
            if (this.IsVisible)
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// Browses for a new media location.
        /// </summary>
        private void BrowseAndSelect()
        {
            // The storage folder cannot be changed while uploads are running; only an error
            // notification is shown.
            if (UploadManager.Instance.OnGoingUploads().Any())
            {
                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error, LocalizationManager.GetValue("Settings_MediaLocUploadProgress"), LocalizationManager.GetValue("Settings_MediaLocUploadProgress"), 5);
            }
            else
            {
                var previous = this.MediaLocation;
                var browse = new WinForms.FolderBrowserDialog { SelectedPath = this.MediaLocation };

                if (browse.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (System.IO.Directory.Exists(browse.SelectedPath))
                    {
                        this.MediaLocation = browse.SelectedPath;
                        // A change of folder sets RefreshUI, so the next save navigates to another
                        // view after saving. A path that no longer exists is ignored.
                        if (previous != this.MediaLocation)
                        {
                            this.RefreshUI = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the audio and video devices.
        /// </summary>
        private void SetAudioVideoDevices()
        {
            // set Webcam
            var webcams = RecordingDeviceManager.EnumerateVideoDevicesFiltered().Select(x => new Device { DeviceIndex = x.Index, Name = x.Name }).ToList();

            // With this capture device present, device change notifications are turned off for the
            // rest of this instance's life, so later plug and unplug events no longer mark the
            // lists dirty.
            if(webcams.Any(x => string.Equals(x.Name, "INTENSITY SHUTTLE", StringComparison.InvariantCultureIgnoreCase)))
            {
                if (_deviceDetection != null)
                {
                    _deviceDetection.UnRegisterDevices();
                    _deviceDetection = null;

                    AppComposer.Resolve<Contracts.Interfaces.ILogger>().Log("Settings:: Blackmagic device found, device detection turned off");

                }
            }

            // Get audio devices from recording device manager.
            var microphones = RecordingDeviceManager.EnumerateAudioDevices().Select((x, i) => new KeyValuePair<int, string>(i, x)).Where(x => x.Value.IndexOf("blackmagic", StringComparison.InvariantCultureIgnoreCase) == -1).ToList();
            var filteredMicrophones = new List<KeyValuePair<int, string>>();
            foreach (var m in microphones)
            {
                if (m.Value.IndexOf("stereo mix", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    continue;
                }

                filteredMicrophones.Add(m);
            }

            if (webcams.Count == 0)
            {
                webcams.Add(new Device { DeviceIndex = -1, Name = LocalizationManager.GetValue("S_SettingsTabViewModelNoneText") });
            }

            // Key -1 ("Default") is offered only when at least one real microphone survived the
            // filters; with none, a single -100 "None" entry is used instead. Either way the list
            // is never empty, so SaveSettings and the First() fallback below always find an entry.
            filteredMicrophones.Insert(0, filteredMicrophones.Any() ? new KeyValuePair<int, string>(-1, "Default") : new KeyValuePair<int, string>(-100, LocalizationManager.GetValue("S_SettingsTabViewModelNoneText")));
            this.Webcam.Cameras = new ObservableCollection<Device>(webcams);
            this.Microphones = new ObservableCollection<KeyValuePair<int, string>>(filteredMicrophones);

            // set default..
            var camDefault = AppSettings.Instance.GetValue<string>("MV_CAM_1");
            var micDefault = AppSettings.Instance.GetValue<string>("PREF_MIC");

            var validCamFound = false;
            foreach (var d in this.Webcam.Cameras)
            {
                if (d.Name == camDefault)
                {
                    this.Webcam.Webcam = d;
                    validCamFound = true;
                    break;
                }
            }

            // When the saved camera is gone, fall back to the first listed device and its first
            // resolution. The placeholder "None" device has DeviceIndex -1, so it gets no
            // resolution.
            if (!validCamFound)
            {
                this.Webcam.Webcam = this.Webcam.Cameras.FirstOrDefault();
                this.Webcam.ShowAdvancedResolutions = false;
                this.Webcam.DefaultHighQuality = false;
                this.Webcam.SelectedResolution = this.Webcam.Webcam != null && this.Webcam.Webcam.DeviceIndex >= 0 ? this.Webcam.Resolutions.FirstOrDefault() : null;
            }
            else
            {
                var camResIndex = AppSettings.Instance.GetValue<int>("MV_CAM_1_RES");
                var camResStream = AppSettings.Instance.GetValue<int>("MV_CAM_1_RES_STR");

                // A stored index of 0 or more picks an explicit resolution; -1 means default high
                // quality, and any other negative value (such as the -2 written when nothing was
                // selected) means default normal quality.
                if (camResIndex >= 0)
                {
                    this.Webcam.ShowAdvancedResolutions = true;
                }
                else
                {
                    this.Webcam.ShowAdvancedResolutions = false;
                    this.Webcam.DefaultHighQuality = camResIndex == -1;
                }

                if (this.Webcam != null && this.Webcam.Resolutions != null)
                {
                    // Both the stored index and stream must match; if the camera no longer offers
                    // that pair, SelectedResolution becomes null.
                    this.Webcam.SelectedResolution = this.Webcam.Resolutions.FirstOrDefault(x => x.Index == camResIndex && x.Stream == camResStream);
                }
            }

            // also, config screen resolution..
            this.HQScreenRecording = AppSettings.Instance.GetValue<int>("SCREEN_RESOLUTION") == 1;

            // preferred mic ..
            var correctMicArrayIndex = false;
            foreach (var mic in this.Microphones)
            {
                if (mic.Value == micDefault)
                {
                    this.SelectedMicrophoneIndex = mic.Key;
                    correctMicArrayIndex = true;
                    break;
                }
            }

            if (!correctMicArrayIndex)
            {
                // Cannot fail: the list always holds at least the "Default" or "None" entry.
                this.SelectedMicrophoneIndex = this.Microphones.First().Key;
            }
        }
    }
}
