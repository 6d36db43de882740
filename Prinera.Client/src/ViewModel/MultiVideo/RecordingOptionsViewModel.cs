/*
 * Builds the options screen for a multi-video recording and turns the user's choices into a
 * RecordingSession. The constructor makes one screen option, one presentation option, three webcam
 * options and one audio option, and wires their change events. These events keep screen and
 * presentation recording mutually exclusive and stop two webcam slots from holding the same
 * device. It then restores earlier choices from AppSettings. GetRecordingDevices reads the current
 * choices into recording devices, saves them back to settings and returns the session. Child
 * notifications are forwarded through Notify.
 */
namespace Prinera.Client.ViewModel.MultiVideo
{
    using Prinera.Client.Utilities;
    using Prinera.Client.ViewModel.Base;
    using Prinera.Client.ViewModel.MultiVideo.Devices;
    using Prinera.Client.ViewModel.MultiVideo.RecordingOptions;
    using Prinera.Contracts;
    using Prinera.Contracts.Metadata;
    using Prinera.Utilities.General;
    using Prinera.Utilities.Localization;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Abstraction;
    using System.Threading.Tasks;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Windows.Media;

    /// <summary>
    /// View model behind the multi-video recording options. The three camera slots share one master
    /// device list, and each slot sees only the devices the other two have not taken.
    /// </summary>
    public class RecordingOptionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Session id stamped on every device that GetRecordingDevices creates. It is either new or
        /// taken from the session passed to the constructor.
        /// </summary>
        readonly string _session;
        ScreenOption _screen;
        WebcamOption _camera1;
        WebcamOption _camera2;
        WebcamOption _camera3;
        AudioOption _audio;
        /// <summary>
        /// Master webcam list with the "select" placeholder (DeviceIndex -1) at position 0. Every
        /// per-slot Cameras list is filtered from it.
        /// </summary>
        List<Device> _cameras;
        PresentationOption _presentation;
        bool _showCamera2;
        bool _showCamera3;
        /// <summary>
        /// The order of steps matters here. The option objects and their device lists must exist
        /// before LoadFromSettings runs, because loading assigns Webcam, SelectedDevice and similar
        /// values that come from those lists.
        /// </summary>
        public RecordingOptionsViewModel(MultiWebcamPreviewViewModel webcamPreviewContext, IEnumerable<ImageSource> desktopPreviews, RecordingSession session = null)
        {
            Screen = new ScreenOption(desktopPreviews)
            {
                Monitors = new ObservableCollection<Device>(EnumerateScreens())
            };
            // Screen and presentation recording exclude each other. Turning one on turns the other
            // off through the handler below. When both are restored as true, the later assignment
            // in LoadFromSettings wins.
            Screen.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "RecordScreen")
                {
                    if (Screen.RecordScreen)
                    {
                        Presentation.RecordPresentation = false;
                    }
                }
            };
            Presentation = new PresentationOption();
            Presentation.Notify += (sender, arg) => OnNotify(arg);
            Presentation.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "IsValidPresentation")
                {
                    if (!Presentation.IsValidPresentation)
                    {
                        // An invalid presentation shows an error for 10 seconds. A valid one shows
                        // a 1-second notice when animations can be recorded, or a 15-second
                        // warning when they cannot.
                        OnNotify(new Abstraction.UserInteractionEventArg(0)
                        {
                            Message = LocalizationManager.GetValue("RecordingOptions_InvalidPPT"),
                            AutoCloseTimeoutSecs = 10,
                            TypeOfModelessNotification = Abstraction.UserInteractionEventArg.ModelessNotificationType.Error
                        });
                    }
                    else
                    {
                        if (Presentation.CanRecordAnimations)
                        {
                            OnNotify(new Abstraction.UserInteractionEventArg(0)
                            {
                                Message = LocalizationManager.GetValue("RecordingOptions_ValidPPT"),
                                AutoCloseTimeoutSecs = 1,
                                TypeOfModelessNotification = Abstraction.UserInteractionEventArg.ModelessNotificationType.Information
                            });
                        }
                        else
                        {
                            OnNotify(new Abstraction.UserInteractionEventArg(0)
                            {
                                Message = LocalizationManager.GetValue("RecordingOptions_NoAnim"),
                                AutoCloseTimeoutSecs = 15,
                                TypeOfModelessNotification = Abstraction.UserInteractionEventArg.ModelessNotificationType.Information
                            });
                        }
                    }
                }
                if (args.PropertyName == "RecordPresentation")
                {
                    if (Presentation.RecordPresentation)
                    {
                        Screen.RecordScreen = false;
                    }
                }
            };
            Camera1 = new WebcamOption(webcamPreviewContext);
            Camera2 = new WebcamOption(webcamPreviewContext);
            Camera3 = new WebcamOption(webcamPreviewContext);
            Audio = new AudioOption();
            // Choosing a device in any slot rebuilds the lists of the other two slots, so one
            // physical camera cannot be picked twice.
            Camera1.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Webcam")
                {
                    UpdateAvaiableCamerasFor2();
                    UpdateAvaiableCamerasFor3();
                }
            };
            Camera2.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Webcam")
                {
                    UpdateAvaiableCamerasFor1();
                    UpdateAvaiableCamerasFor3();
                }
            };
            Camera3.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Webcam")
                {
                    UpdateAvaiableCamerasFor2();
                    UpdateAvaiableCamerasFor1();
                }
            };
            Camera1.Notify += (sender, arg) => OnNotify(arg);
            Camera2.Notify += (sender, arg) => OnNotify(arg);
            Camera3.Notify += (sender, arg) => OnNotify(arg);
            _cameras =
                RecordingDeviceManager.EnumerateVideoDevicesFiltered().Select(x => new Device
                {
                    DeviceIndex = x.Index,
                    Name = x.Name
                }).ToList();
            // The placeholder's DeviceIndex of -1 marks "no camera". Every later check uses
            // DeviceIndex >= 0 to tell a real device from it.
            _cameras.Insert(0, new Device
            {
                DeviceIndex = -1,
                Name = LocalizationManager.GetValue("RecordingOptions_SelectOption")
            });
            Camera1.Cameras = new ObservableCollection<Device>(_cameras);
            Camera2.Cameras = new ObservableCollection<Device>(_cameras);
            Camera3.Cameras = new ObservableCollection<Device>(_cameras);

            // Each slot starts on the placeholder. Setting Webcam fires the handlers above, which
            // already rebuild the sibling lists.
            Camera1.Webcam = Camera1.Cameras[0];
            Camera2.Webcam = Camera2.Cameras[0];
            Camera3.Webcam = Camera3.Cameras[0];

            // Indexes are assigned before the name filter, so every device keeps its position in
            // the full enumeration. For example, with A, Blackmagic X and B, the list becomes A
            // (0) and B (2).
            var audioDevices =
                EnumerateAudioDevices()
                .Select((x, index) => new Device { DeviceIndex = index, Name = x })
                .Where(x => x.Name.IndexOf("blackmagic", StringComparison.InvariantCultureIgnoreCase) == -1)
                .ToList();
            // The first entry is "default" with -1 when any microphone remains. It becomes "none"
            // with -100 when the filtered list is empty.
            audioDevices.Insert(0, new Device
            {
                DeviceIndex = audioDevices.Count > 0 ? -1 : -100,
                Name = audioDevices.Count > 0 ? LocalizationManager.GetValue("RecordingOptions_Default") : LocalizationManager.GetValue("S_SettingsTabViewModelNoneText")
            });
            Audio.AudioDevices = new ObservableCollection<Device>(audioDevices);

            // A null session counts as new, and a new session always turns audio recording on.
            LoadFromSettings(session == null);

            // The session id is assigned after LoadFromSettings, so nothing during loading can
            // read it.
            _session = session == null ? Guid.NewGuid().ToString() : session.Session;
        }
        public ScreenOption Screen { get { return _screen; } set { _screen = value; FirePropertyChangedEvent("Screen"); } }
        public WebcamOption Camera1 { get { return _camera1; } set { _camera1 = value; FirePropertyChangedEvent("Camera1"); } }
        public WebcamOption Camera2 { get { return _camera2; } set { _camera2 = value; FirePropertyChangedEvent("Camera2"); } }
        public WebcamOption Camera3 { get { return _camera3; } set { _camera3 = value; FirePropertyChangedEvent("Camera3"); } }
        public bool ShowCamera2 { get { return _showCamera2; } set { _showCamera2 = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); } }
        public bool ShowCamera3 { get { return _showCamera3; } set { _showCamera3 = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); } }
        public AudioOption Audio { get { return _audio; } set { _audio = value; FirePropertyChangedEvent("Audio"); } }
        public PresentationOption Presentation { get { return _presentation; } set { _presentation = value; FirePropertyChangedEvent("PresentationSlides"); } }

        /// <summary>
        /// Builds the device list from the current selections. The order is presentation, then
        /// screen, then webcams, then standalone audio. Before returning, it saves the selections
        /// so the next dialog restores them.
        /// </summary>
        public RecordingSession GetRecordingDevices()
        {
            var recordingDevices = new List<IRecordingDevice>();

            // The microphone index is shared by screen, webcam and standalone audio devices. It is
            // -1 when nothing is selected, the same value as the "default" entry.
            var audioDevice = Audio.SelectedDevice != null
                                  ? Audio.SelectedDevice.DeviceIndex
                                  : -1;

            // A presentation that is switched on but failed validation is silently left out.
            var addPresentation = _presentation.RecordPresentation && _presentation.IsValidPresentation;
            if (addPresentation)
            {
                recordingDevices.Add(new PresentationRecordingDevice(Presentation.Presentation, _session));
            }
            var addScreen = Screen != null && Screen.RecordScreen;
            if (addScreen)
            {
                recordingDevices.Add(new ScreenRecordingDevice(Screen.SelectedDevice.DeviceIndex, Screen.HighQuality, audioDevice, _session));
            }
            bool cameraWithMic = false;
            // RecordingLocalIndex counts only the cameras actually added, so it has no gaps. For
            // example, if slot 1 is empty and slots 2 and 3 are set, they get 0 and 1.
            var recIndex = 0;
            // The camera is skipped when its slot holds the placeholder (-1) or its selection is
            // not valid.
            if (Camera1 != null && Camera1.Webcam != null && Camera1.Webcam.DeviceIndex >= 0 && Camera1.ValidSelection)
            {
                recordingDevices.Add(new WebcamRecordingDevice(Camera1.Webcam.DeviceIndex, Camera1.SelectedResolution, audioDevice, _session)
                {
                    Preview = Camera1.PreviewControl,
                    DeviceName = Camera1.Webcam.Name,
                    RecordingScreen = addScreen,
                    MultiProcess = true,
                    RecordingLocalIndex = recIndex
                });
                recIndex++;
                cameraWithMic = true;
            }
            if (Camera2 != null && Camera2.Webcam != null && Camera2.Webcam.DeviceIndex >= 0 && Camera2.ValidSelection)
            {
                recordingDevices.Add(new WebcamRecordingDevice(Camera2.Webcam.DeviceIndex, Camera2.SelectedResolution, audioDevice, _session)
                {
                    Preview = Camera2.PreviewControl,
                    DeviceName = Camera2.Webcam.Name,
                    RecordingScreen = addScreen,
                    MultiProcess = true,
                    RecordingLocalIndex = recIndex
                });
                recIndex++;
                cameraWithMic = true;
            }
            if (Camera3 != null && Camera3.Webcam != null && Camera3.Webcam.DeviceIndex >= 0 && Camera3.ValidSelection)
            {
                recordingDevices.Add(new WebcamRecordingDevice(Camera3.Webcam.DeviceIndex, Camera3.SelectedResolution, audioDevice, _session)
                {
                    Preview = Camera3.PreviewControl,
                    DeviceName = Camera3.Webcam.Name,
                    RecordingScreen = addScreen,
                    MultiProcess = true,
                    RecordingLocalIndex = recIndex
                });
                recIndex++;
                cameraWithMic = true;
            }
            // The screen or a webcam carries the microphone; with neither, audio records on its own.
            if (Audio.RecordAudio && !addScreen && !cameraWithMic)
            {
                recordingDevices.Add(new AudioDevice(audioDevice, _session));
            }

            //keep Screen and Webcam ones and force baseline
            var videoDevices = recordingDevices.Where(x => x is ScreenRecordingDevice || x is WebcamRecordingDevice).ToArray();
            if (videoDevices.Length > 1)
            {
                foreach (var device in videoDevices)
                {
                    device.ForceBaseline = true;
                    device.IsMultiVideo = true;
                    device.MultiProcess = true;
                }
            }

            SaveSettings();

            // RecordAudio is passed through as chosen. The devices above already decide whether
            // audio gets its own device or rides along with the screen or a webcam.
            return new RecordingSession
            {
                Session = _session,
                Recordings = recordingDevices,
                AudioDevice = audioDevice,
                RecordAudio = Audio.RecordAudio
            };
        }

        /// <summary>
        /// Previews start only for slots holding a real device. The placeholder slots are skipped.
        /// </summary>
        public void StartAllPreviews()
        {
            if (Camera1 != null && Camera1.Webcam != null && Camera1.Webcam.DeviceIndex >= 0)
            {
                Camera1.StartPreview();
            }
            if (Camera2 != null && Camera2.Webcam != null && Camera2.Webcam.DeviceIndex >= 0)
            {
                Camera2.StartPreview();
            }
            if (Camera3 != null && Camera3.Webcam != null && Camera3.Webcam.DeviceIndex >= 0)
            {
                Camera3.StartPreview();
            }
        }

        /// <summary>
        /// Stops every slot without checking its selection, so slots that never started a preview
        /// are also asked to stop.
        /// </summary>
        public void StopAllPreviews()
        {
            Camera1.StopPreview();
            Camera2.StopPreview();
            Camera3.StopPreview();
        }

        /// <summary>
        /// Lists the displays in Screen.AllScreens order, using the 0-based position as
        /// DeviceIndex. The name is the monitor's friendly name when one is known, or else a
        /// localized "Display n" label numbered from 1, with a separate label for the primary
        /// display.
        /// </summary>
        IEnumerable<Device> EnumerateScreens()
        {
            Dictionary<string, SystemDisplays.MonitorInfo> monitors;
            // Any failure here falls back to an empty map. That includes ToDictionary throwing on
            // a duplicate GdiName. In that case every display gets the numbered fallback name
            // instead of a friendly one.
            try
            {
                monitors = SystemDisplays.GetMonitors().ToDictionary(x => x.GdiName);
            }
            catch (Exception)
            {
                monitors = new Dictionary<string, SystemDisplays.MonitorInfo>();
            }

            // The result is lazy. The constructor wraps it in an ObservableCollection, so the
            // screens are read once at that point.
            var result = System.Windows.Forms.Screen.AllScreens.Select((x, index) =>
            {
                SystemDisplays.MonitorInfo monitorInfo;
                var indexInfo = index + 1;
                var name = monitors.TryGetValue(x.DeviceName, out monitorInfo) &&
                           !string.IsNullOrEmpty(monitorInfo.FriendlyName)
                               ? monitorInfo.FriendlyName
                               : string.Format(LocalizationManager.GetValue(x.Primary
                                   ? "RecordingOptions_DisplayPrimary"
                                   : "RecordingOptions_Display"), indexInfo);
                return new Device
                {
                    DeviceIndex = index,
                    Name = name
                };
            });
            return result;
        }

        IEnumerable<string> EnumerateAudioDevices()
        {
            return RecordingDeviceManager.EnumerateAudioDevices();
        }

        /// <summary>
        /// Restores the last choices saved by SaveSettings. Cameras and the microphone are matched
        /// by name rather than index, so a device that moved in the enumeration is still found. A
        /// name that is missing falls back to the first entry, the placeholder.
        /// </summary>
        void LoadFromSettings(bool newSession)
        {
            var settings = AppSettings.Instance;

            Camera1.Webcam = Camera1.Cameras.FirstOrDefault(x => x.Name == settings.GetValue<string>("MV_CAM_1")) ??
                             Camera1.Cameras.FirstOrDefault();
            // The resolution is restored only if the camera restored above exposes resolutions.
            if (Camera1.Resolutions != null && Camera1.Resolutions.Any())
            {
                var indexReslN = settings.GetValue<int>("MV_CAM_1_RES");
                var strsTreamN = settings.GetValue<int>("MV_CAM_1_RES_STR");
                // An index of 0 or more selects an advanced resolution matched on both index and
                // stream. A negative index picks a preset matched on index alone, and -1 also sets
                // DefaultHighQuality. When nothing matches, SelectedResolution ends up null.
                if (indexReslN >= 0)
                {
                    Camera1.ShowAdvancedResolutions = true;
                    Camera1.SelectedResolution = Camera1.Resolutions.FirstOrDefault(x => x.Index == indexReslN && x.Stream == strsTreamN);
                }
                else
                {
                    Camera1.ShowAdvancedResolutions = false;
                    Camera1.DefaultHighQuality = indexReslN == -1;
                    Camera1.SelectedResolution = Camera1.Resolutions.FirstOrDefault(x => x.Index == indexReslN);
                }
            }

            Camera2.Webcam = Camera2.Cameras.FirstOrDefault(x => x.Name == settings.GetValue<string>("MV_CAM_2")) ??
                             Camera2.Cameras.FirstOrDefault();
            if (Camera2.Resolutions != null && Camera2.Resolutions.Any())
            {
                var indexReslN = settings.GetValue<int>("MV_CAM_2_RES");
                var strsTreamN = settings.GetValue<int>("MV_CAM_2_RES_STR");
                if (indexReslN >= 0)
                {
                    Camera2.ShowAdvancedResolutions = true;
                    Camera2.SelectedResolution = Camera2.Resolutions.FirstOrDefault(x => x.Index == indexReslN && x.Stream == strsTreamN);
                }
                else
                {
                    Camera2.ShowAdvancedResolutions = false;
                    Camera2.DefaultHighQuality = indexReslN == -1;
                    Camera2.SelectedResolution = Camera2.Resolutions.FirstOrDefault(x => x.Index == indexReslN);
                }
            }

            Camera3.Webcam = Camera3.Cameras.FirstOrDefault(x => x.Name == settings.GetValue<string>("MV_CAM_3")) ??
                             Camera3.Cameras.FirstOrDefault();
            if (Camera3.Resolutions != null && Camera3.Resolutions.Any())
            {
                var indexReslN = settings.GetValue<int>("MV_CAM_3_RES");
                var strsTreamN = settings.GetValue<int>("MV_CAM_3_RES_STR");
                if (indexReslN >= 0)
                {
                    Camera3.ShowAdvancedResolutions = true;
                    Camera3.SelectedResolution = Camera3.Resolutions.FirstOrDefault(x => x.Index == indexReslN && x.Stream == strsTreamN);
                }
                else
                {
                    Camera3.ShowAdvancedResolutions = false;
                    Camera3.DefaultHighQuality = indexReslN == -1;
                    Camera3.SelectedResolution = Camera3.Resolutions.FirstOrDefault(x => x.Index == indexReslN);
                }
            }

            // A new session always records audio. Only a reopened session respects the saved
            // MV_REC_AUDIO value.
            Audio.RecordAudio = newSession || settings.GetValue<bool>("MV_REC_AUDIO");
            Audio.SelectedDevice = Audio.AudioDevices.FirstOrDefault(x => x.Name == settings.GetValue<string>("MV_MIC")) ??
                                   Audio.AudioDevices.FirstOrDefault();

            Screen.RecordScreen = settings.GetValue<bool>("MV_REC_SCREEN");
            // A saved index is used only while it is below the monitor count. For example, index 2
            // with two monitors falls back to the first monitor.
            Screen.SelectedDevice = (Screen.Monitors.Any() && settings.GetValue<int>("MV_SCREEN_IX") < Screen.Monitors.Count)
                                 ? Screen.Monitors[settings.GetValue<int>("MV_SCREEN_IX")]
                                 : Screen.Monitors.FirstOrDefault();
            Screen.HighQuality = settings.GetValue<bool>("MV_SCREEN_HQ");

            var pptFile = settings.GetValue<string>("MV_PPT_FILE");
            // A saved presentation path that no longer exists on disk is dropped and replaced with
            // an empty string.
            Presentation.Presentation = File.Exists(pptFile) ? pptFile : string.Empty;
            Presentation.RecordPresentation = settings.GetValue<bool>("MV_REC_PPT");

            // If none of the three slots holds a real device, slot 1 takes the first real camera,
            // if any. Assigning it fires the handler that removes this camera from slots 2 and 3.
            if (
                (Camera2.Webcam == null || Camera2.Webcam.DeviceIndex < 0) &&
                (Camera3.Webcam == null || Camera3.Webcam.DeviceIndex < 0) &&
                (Camera1.Webcam == null || Camera1.Webcam.DeviceIndex < 0))
            {//select first camera available
                var firstCam = Camera1.Cameras.FirstOrDefault(x => x.DeviceIndex >= 0);
                if (firstCam != null)
                {
                    Camera1.Webcam = firstCam;
                }
            }

            // MV_MAX_CAMS controls how many slots are visible. For example, 2 shows slots 1 and 2,
            // while 1 or less shows only slot 1.
            var maxWebcam = settings.GetValue<int>("MV_MAX_CAMS");
            ShowCamera2 = maxWebcam >= 2;
            ShowCamera3 = maxWebcam >= 3;
        }

        /// <summary>
        /// Writes the current choices under the same keys that LoadFromSettings reads. A
        /// placeholder camera is stored as an empty string. A null resolution is stored as index 0
        /// and stream 0, which on reload counts as an advanced resolution.
        /// </summary>
        void SaveSettings()
        {
            var settings = AppSettings.Instance;

            settings["MV_CAM_1"] = Camera1.Webcam != null &&
                                   Camera1.Webcam.DeviceIndex >= 0
                                       ? Camera1.Webcam.Name
                                       : string.Empty;
            settings["MV_CAM_1_RES"] = Camera1.SelectedResolution != null ? Camera1.SelectedResolution.Index : 0;
            settings["MV_CAM_1_RES_STR"] = Camera1.SelectedResolution != null ? Camera1.SelectedResolution.Stream : 0;

            settings["MV_CAM_2"] = Camera2.Webcam != null &&
                                   Camera2.Webcam.DeviceIndex >= 0
                                       ? Camera2.Webcam.Name
                                       : string.Empty;
            settings["MV_CAM_2_RES"] = Camera2.SelectedResolution != null ? Camera2.SelectedResolution.Index : 0;
            settings["MV_CAM_2_RES_STR"] = Camera2.SelectedResolution != null ? Camera2.SelectedResolution.Stream : 0;

            settings["MV_CAM_3"] = Camera3.Webcam != null &&
                                   Camera3.Webcam.DeviceIndex >= 0
                                       ? Camera3.Webcam.Name
                                       : string.Empty;
            settings["MV_CAM_3_RES"] = Camera3.SelectedResolution != null ? Camera3.SelectedResolution.Index : 0;
            settings["MV_CAM_3_RES_STR"] = Camera3.SelectedResolution != null ? Camera3.SelectedResolution.Stream : 0;

            settings["MV_REC_AUDIO"] = Audio.RecordAudio;
            settings["MV_MIC"] = Audio.SelectedDevice != null ? Audio.SelectedDevice.Name : string.Empty;

            settings["MV_REC_SCREEN"] = Screen.RecordScreen;
            settings["MV_SCREEN_HQ"] = Screen.HighQuality;
            settings["MV_SCREEN_IX"] = Screen.SelectedDevice != null ? Screen.SelectedDevice.DeviceIndex : 0;

            settings["MV_REC_PPT"] = Presentation.RecordPresentation;
            settings["MV_PPT_FILE"] = Presentation.Presentation;

            // The write runs on a background task that is not awaited. GetRecordingDevices returns
            // before the settings are on disk.
            Task.Factory.StartNew(() => settings.Save(), TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Rebuilds slot 1's list from the master list, removing the devices held by slots 2 and 3.
        /// The placeholder (-1) is never removed. For example, with the placeholder, cameras 0, 1
        /// and 2, and slot 2 on camera 0, slot 1 gets the placeholder, 1 and 2.
        /// </summary>
        void UpdateAvaiableCamerasFor1()
        {
            IEnumerable<Device> listCop = _cameras.AsEnumerable();
            if (Camera2.Webcam != null && Camera2.Webcam.DeviceIndex != -1)
            {
                listCop = listCop.Where(x => x.DeviceIndex != Camera2.Webcam.DeviceIndex);
            }
            if (Camera3.Webcam != null && Camera3.Webcam.DeviceIndex != -1)
            {
                listCop = listCop.Where(x => x.DeviceIndex != Camera3.Webcam.DeviceIndex);
            }
            // The Where filters read the sibling Webcam properties while this collection is being
            // built. They see the current selections, and a new collection replaces the old one.
            Camera1.Cameras = new ObservableCollection<Device>(listCop);
        }
        /// <summary>
        /// Same rebuild as for slot 1, applied to slot 2 and excluding the devices held by slots 1
        /// and 3.
        /// </summary>
        void UpdateAvaiableCamerasFor2()
        {
            IEnumerable<Device> listCop = _cameras.AsEnumerable();
            if (Camera1.Webcam != null && Camera1.Webcam.DeviceIndex != -1)
            {
                listCop = listCop.Where(x => x.DeviceIndex != Camera1.Webcam.DeviceIndex);
            }
            if (Camera3.Webcam != null && Camera3.Webcam.DeviceIndex != -1)
            {
                listCop = listCop.Where(x => x.DeviceIndex != Camera3.Webcam.DeviceIndex);
            }
            Camera2.Cameras = new ObservableCollection<Device>(listCop);
        }
        /// <summary>
        /// Same rebuild applied to slot 3, excluding the devices held by slots 1 and 2.
        /// </summary>
        void UpdateAvaiableCamerasFor3()
        {
            IEnumerable<Device> listCop = _cameras.AsEnumerable();
            if (Camera2.Webcam != null && Camera2.Webcam.DeviceIndex != -1)
            {
                listCop = listCop.Where(x => x.DeviceIndex != Camera2.Webcam.DeviceIndex);
            }
            if (Camera1.Webcam != null && Camera1.Webcam.DeviceIndex != -1)
            {
                listCop = listCop.Where(x => x.DeviceIndex != Camera1.Webcam.DeviceIndex);
            }
            Camera3.Cameras = new ObservableCollection<Device>(listCop);
        }

        /// <summary>
        /// Carries messages from the presentation and webcam options, plus the presentation
        /// validity notices, to whoever shows them to the user.
        /// </summary>
        public event EventHandler<Abstraction.UserInteractionEventArg> Notify;

        protected void OnNotify(Abstraction.UserInteractionEventArg e)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            var handler = Notify;
            if (handler != null) handler(this, e);
        }

    }
}
