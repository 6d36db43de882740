/*
 * Drives the webcam recording preview screen. SetPreviewControl picks the camera, microphone and
 * resolution from app settings, builds a single-webcam recording session with its controller, and
 * starts a live preview into the given window handle. StartTimedRecording then runs a one-second
 * timer that counts down from five, stops the preview and starts recording. When the controller
 * reports the recording saved, the class raises OnRecordingFinished, writes session metadata to an
 * XML file, logs usage and opens the edit flow. Cancelling, a failed preview or a missing camera
 * lead back to the main launch view.
 */
using Prinera.Client.Commands;
using Prinera.Client.Flows;
using Prinera.Contracts;
using Prinera.Contracts.Instrumentation;
using Prinera.Contracts.Metadata;
using Prinera.Client.Utilities;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.ViewModel.MultiVideo;
using Prinera.Client.ViewModel.MultiVideo.Devices;
using Prinera.Client.Views;
using Prinera.Utilities.Localization;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Threading;
using Prinera.Contracts.Interfaces;

namespace Prinera.Client.ViewModel
{
    class WebcamRecordingPreviewViewController : ViewModelBase, IWebcamRecordingPreviewViewController
    {
        #region Data Members
        /// <summary>
        /// Window handle that the preview and the recording device render into, as passed to
        /// SetPreviewControl.
        /// </summary>
        private IntPtr _handle;

        private RecordingControllerViewModel _controller;

        /// <summary>
        /// Seconds left before recording starts; the timer tick counts it down.
        /// </summary>
        private int _countdown;

        /// <summary>
        /// Once true, CmdCancel does nothing.
        /// </summary>
        private bool _recordingStarted;

        
        private ICommand _cmdCancel;

        private readonly DispatcherTimer _timer;

        private int _selectedWebcamIndex;
        private int _webcamResolution;
        private int _webcamResolutionStream;

        private RecordingSession _recordingSession;

        /// <summary>
        /// False until StartWebcamPreview succeeds; StartTimedRecording does nothing while it is
        /// false.
        /// </summary>
        private bool _previewSuccess;
        #endregion

        #region Construction And Initialization

        public WebcamRecordingPreviewViewController()
        {
            // Default ratio, kept when the chosen resolution cannot be found in the enumerated
            // list.
            AspectRatio = 1.33f;
            MainViewModel.Current.TitleBarMessageText = LocalizationManager.GetValue("S_RecordingStartingTitle");

            _timer = new DispatcherTimer {Interval = TimeSpan.FromSeconds(1.0)};

            CmdCancel = new DelegateCommand(() =>
            {
                // Ignored once recording has started; before that, it stops the countdown and the
                // preview and goes to the main launch view.
                if (RecordingStarted) 
                    return;

                _timer.Stop();
                RecordingDeviceManager.StopWebcamPreview(_selectedWebcamIndex);
                MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView);
            });

            _timer.Tick += (sender, args) =>
            {
                // Starting from 5, the ticks bring the count to 4, 3, 2, 1 and then 0, so
                // recording starts on the fifth tick, about five seconds after
                // StartTimedRecording.
                Countdown--;

                if (Countdown != 0)
                    return;

                _timer.Stop();
                MainViewModel.Current.TitleBarMessageText = LocalizationManager.GetValue("S_Recoding") + " " + LocalizationManager.GetValue("S_WebcamCapture");

                // Set before recording begins, so any cancel command from this point on is
                // ignored.
                RecordingStarted = true;


                RecordingDeviceManager.StopWebcamPreview(_selectedWebcamIndex);

                // Controller is created in SetPreviewControl, and that call must have succeeded
                // for StartTimedRecording to start this timer.
                Controller.StartRecording();
            };
        }

        #endregion

        public RecordingControllerViewModel Controller
        {
            get
            {
                return _controller;
            }
            set
            {
                _controller = value;
 
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }


        public int Countdown
        {
            get
            {
                return _countdown;
            }
            set
            {
                _countdown = value;
 
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool RecordingStarted
        {
            get
            {
                return _recordingStarted;
            }
            set
            {
                _recordingStarted = value;
 
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public ICommand CmdCancel
        {
            get
            {
                return _cmdCancel;
            }
            set
            {
                _cmdCancel = value;
 
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public float AspectRatio { get; set; }

        /// <summary>
        /// Must run before StartTimedRecording, since it creates the controller and sets the
        /// preview success flag that the countdown depends on.
        /// </summary>
        public void SetPreviewControl(IntPtr handle)
        {
            _handle = handle;

            // The new GUID names the recording session and later its metadata XML file and the
            // folder part of each media path.
            string sessionId = Guid.NewGuid().ToString();

            string prefMic = AppSettings.Instance.GetValue<string>("PREF_MIC");
            string prefCam = AppSettings.Instance.GetValue<string>("MV_CAM_1");

            var selectedMicIndex = RecordingDeviceManager.GetMicIndex(prefMic);

            bool mixAudio = AppSettings.Instance.GetValue<bool>("MIX_AUDIO");
            AppComposer.Resolve<ILogger>().Log("WebcamRecordingPreviewViewController: useStereoMix checkbox - " + mixAudio);


            // Preferred camera index from the saved name; it is checked against the filtered
            // device list below.
            _selectedWebcamIndex = RecordingDeviceManager.GetWebcamIndex(prefCam);


            RecordingDeviceManager.WebcamEnumeration[] cams = RecordingDeviceManager.EnumerateVideoDevicesFiltered();

            RecordingDeviceManager.WebcamEnumeration cam = cams.FirstOrDefault(x => x.Index == _selectedWebcamIndex);

            // With no camera enumerated at all, an error is shown and cancel runs.
            if (cams.Length == 0)
            {
                MainViewModel.Current.ShowModelessNotification(
                    UserInteractionEventArg.ModelessNotificationType.Error,
                    string.Format(LocalizationManager.GetValue("WebcamOption_BusyNotResponding"), prefCam),
                    string.Format(LocalizationManager.GetValue("WebcamOption_BusyNotResponding"), prefCam), 0);

                // Cancel runs before any controller exists, and the method returns without
                // building a session.
                CmdCancel.Execute(null);
                return;
            }

            // If the preferred camera is not in the filtered list, the first enumerated camera is
            // used, and its name and index replace the preference from here on.
            if (cam == null)
            {
                cam = cams.First();
            }

            prefCam = cam.Name;
            _selectedWebcamIndex = cam.Index;
 

            int prefResolution = AppSettings.Instance.GetValue<int>("MV_CAM_1_RES");
            int prefResolutionStream = AppSettings.Instance.GetValue<int>("MV_CAM_1_RES_STR");

            // Two entries with negative indices are put at the front, so an index of -2 or -1
            // selects a fixed SD or HD shape instead of a device mode; their Width and Height only
            // carry the aspect ratio.
            var list = RecordingDeviceManager.EnumerateWebcamResolutions((uint) _selectedWebcamIndex).ToList();
            list.Insert(0, new RecordingDeviceManager.CamResolution() { Index = -2, Stream = 0, Width = 133, Height = 100, Fps = 0, Name = "* SD 480P" });
            list.Insert(1, new RecordingDeviceManager.CamResolution() {Index = -1, Stream = 0, Width = 177, Height = 100, Fps = 0, Name = "* HD 720P"});

            // The saved index and stream pair must match an entry exactly; otherwise both fall
            // back to 0.
            if (list.Any(x => x.Index == prefResolution && x.Stream == prefResolutionStream) == false)
            {
                prefResolution = 0;
                prefResolutionStream = 0;
            }

            _webcamResolution = prefResolution;
            _webcamResolutionStream = prefResolutionStream;

            // The session holds one webcam device, which records audio from the chosen microphone
            // under the same session id.
            _recordingSession = new RecordingSession
            {
                Session = sessionId,
                AudioDevice = selectedMicIndex,
                RecordAudio = true,
                Recordings = new WebcamRecordingDevice[]
                {
                    new WebcamRecordingDevice(_selectedWebcamIndex, new WebcamResolution {Index = prefResolution, Stream = prefResolutionStream}, selectedMicIndex, sessionId, handle) { DeviceName = prefCam }
                }
            };

            // The handlers attached here send cancel confirmations and notices to modal dialogs on
            // the main view model, and send a completed cancel back to the main launch view.
            Controller = new RecordingControllerViewModel(_recordingSession) { AutoMinimize = false, DisplayStatus = true, CanCancel = true, CanPause = true, CanDraw = false };
            Controller.ConfirmCancel += (sender, @arg) => MainViewModel.Current.ShowModalNotification(arg);

            Controller.Cancelled += (sender, args) =>
                MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView);
            Controller.Notify += (sender, arg) => MainViewModel.Current.ShowModalNotification(arg);

            // Runs after the controller saves: listeners are told first, then the metadata, the
            // usage record and the XML file are written, and only then is the edit flow opened on
            // that metadata.
            Controller.Saved += (sender, args) =>
            {
                OnRecordingFinished?.Invoke(this, EventArgs.Empty);

                // Duration is the controller's recording time in seconds; each media entry starts
                // as not uploaded, with a path made of the session id folder and the output file's
                // name.
                MainViewModel.Current.MediaMetadata = new RecordingSessionMetadata
                {
                    SessionID = _recordingSession.Session,
                    Title = prefCam + " - " + DateTime.Now.ToString("yyyy MMM dd hh:mm:ss"),
                    MetadataVersion = 1,
                    CapturedOn = DateTime.Now,
                    LastModified = DateTime.Now,
                    Duration = Controller.RecordingDuration.TotalSeconds,
                    Recordings = _recordingSession.Recordings.Select(x => new RecordingSessionMedia
                    {
                        ID = x.RecordingID,
                        DeviceName = x.DeviceName,
                        MediaType = x.MediaType,
                        UploadState = UploadState.NotUploaded,
                        RelativePath =
                            Path.Combine(_recordingSession.Session, Path.GetFileName(x.OutputFile))
                    }).ToArray(),
                    ClientData = new RecordingSessionClientMetaData
                    {
                        IsEdited = false,
                    }
                };


                // Usage logs the duration truncated to whole seconds, with one stream and no
                // slides.
                AppComposer.Resolve<IInstrumentation>().LogVideoUsage(new VideoUsage()
                {
                    Duration = (int)Controller.RecordingDuration.TotalSeconds,
                    Slides = 0,
                    Streams = 1,
                    VideoType = MediaType.Webcam.ToString()
                });

                // The file is named after the session id and placed in the folder held by the
                // MEDIA_STORAGE_LOCATION setting.
                RecordingSessionMetadata.SaveToFile(MainViewModel.Current.MediaMetadata,
                    Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"),
                        _recordingSession.Session + ".xml"));

                var flow = EditFlowItem.CreateFlow(MainViewModel.Current.MediaMetadata);
                flow.Activate();
            };

            MainViewModel.Current.ShouldShowCloseButton = false;
            
            // On failure, the same busy message as for a missing camera is shown and cancel runs,
            // and _previewSuccess stays false so the countdown can never start.
            _previewSuccess = RecordingDeviceManager.StartWebcamPreview(_handle, _webcamResolutionStream, _webcamResolution, _selectedWebcamIndex);
            if (!_previewSuccess)
            {
                MainViewModel.Current.ShowModelessNotification(
                    UserInteractionEventArg.ModelessNotificationType.Error,
                    string.Format(LocalizationManager.GetValue("WebcamOption_BusyNotResponding"), prefCam),
                    string.Format(LocalizationManager.GetValue("WebcamOption_BusyNotResponding"), prefCam), 0);

                CmdCancel.Execute(null);
            }
            else
            {
                // -2 and -1 are the added SD and HD entries, so their ratios are fixed at 1.33 and
                // 1.77. Any other index is looked up in the list by its index and stream.
                // For example, 1280x720 gives 1.777.
                if (_webcamResolution == -2)
                {
                    AspectRatio = 1.33f;
                }
                else if (_webcamResolution == -1)
                {
                    AspectRatio = 1.77f;
                }
                else if (_webcamResolution >= 0)
                {
                    int pos = list.FindIndex(x => x.Index == _webcamResolution && x.Stream == _webcamResolutionStream);
                    // If the pair is not found, AspectRatio keeps its current value, which is 1.33
                    // from the constructor on a first call.
                    if (pos >= 0)
                    {
                        var res = list[pos];

                        AspectRatio = (float) res.Width / (float) res.Height;
                    }
                }
            }
        }

        public void StartTimedRecording()
        {
            // Without a working preview no countdown starts, so recording cannot begin from here.
            if (_previewSuccess == false)
                return;

            Countdown = 5;
            _timer.Start();
        }

        /// <summary>
        /// Raised from the Saved handler before the session metadata is built or saved.
        /// </summary>
        public event EventHandler OnRecordingFinished;
    }
}
