/*
 * Prepares and drives one screen recording, optionally with a webcam overlay. The constructor
 * picks the webcam and its resolution from settings and sizes the shared preview player. It builds
 * a RecordingSession with one ScreenRecordingDevice, wraps it in a RecordingControllerViewModel
 * and wires that controller's events to UI steps. StartTimedRecording then shows a countdown,
 * starts the webcam preview, and on completion stops the preview and starts recording. Cleanup
 * closes the draw tools, preview, region overlay and countdown window and is shared by cancel,
 * save and the Cancelled event. A save also writes session metadata and opens the edit flow.
 */
using Prinera.Client.Commands;
using Prinera.Client.Flows;
using Prinera.Client.Model;
using Prinera.Client.Utilities;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.ViewModel.MultiVideo;
using Prinera.Client.ViewModel.MultiVideo.Devices;
using Prinera.Client.Views;
using Prinera.Client.Views.MultiVideo;
using Prinera.ClientServerShared;
using Prinera.Contracts;
using Prinera.Contracts.Instrumentation;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Metadata;
using Prinera.UI.Core.MediaManager;
using Prinera.UI.Core.MediaPlayer;
using Prinera.Utilities.Localization;
using Prinera.Utilities.UI;
using Prinera.Utilities.WebService;
using Microsoft.Practices.Unity;
using System;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Prinera.Client.ViewModel
{
    using Abstraction;
    using System.Windows.Forms.Integration;
    using Views.ScreenDrawView;
    using Timer = System.Timers.Timer;

    public class ScreenRecordingController : ViewModelBase
    {
        /// <summary>
        /// Static, so every controller shares one preview player. Cleanup only hides it, and the
        /// next recording shows it again.
        /// </summary>
        static readonly WebCamPreviewPlayer _webcamPreview = new WebCamPreviewPlayer();

        readonly RecordingSession _session;
        readonly RecordScreenOptions _options;
        readonly RectangleGraphics _rectangleGraphics;
        readonly DrawWindow _drawWindow;

        /// <summary>
        /// These keep their default values when no webcam is recorded. With webcam on but no device
        /// found, the name stays null and the index stays 0.
        /// </summary>
        private readonly int _webcamIndex;
        private readonly MediaType _mediaType;
        private readonly int _webcamResolution;
        private readonly int _webcamResolutionStream;
        private readonly string _webcamName;

        int _countdown;
        /// <summary>
        /// Set only when the countdown completes; it decides whether CmdCancel cleans up and
        /// returns to the launch view.
        /// </summary>
        bool _recordingStarted;
        private ICommand _cmdCancel;
        RecordingControllerViewModel _controller;
        Countdown _countdownWindow;

        public ScreenRecordingController(RecordScreenOptions options)
        {
            // The title bar text is set first, before any device work, and is replaced when
            // recording actually starts.
            MainViewModel.Current.TitleBarMessageText = LocalizationManager.GetValue("S_RecordingStartingTitle");

            _options = options;

            if (options.RecordWebcam)
            {
                var webcamDevResult = RecordingDeviceManager.EnumerateVideoDevicesFiltered().ToArray();
                if (webcamDevResult.Any())
                {
                    // A negative index means no preference: the first device's name and index are used.
                    if (_options.Webcam < 0)
                    {
                        _webcamName = webcamDevResult.First().Name;
                        _webcamIndex = webcamDevResult.First().Index;
                    }
                    else
                    {
                        // search by index, if we find it, assign name
                        var webcam = webcamDevResult.FirstOrDefault(x => x.Index == _options.Webcam);
                        if (webcam != null)
                        {
                            _webcamName = webcam.Name;
                            _webcamIndex = webcam.Index;
                        }
                        else
                        {
                            // if we didn't find it, use the first one in the list
                            webcam = webcamDevResult.First();
                            _webcamName = webcam.Name;
                            _webcamIndex = webcam.Index;
                        }
                    }
                }
            }

            // A new GUID string names the session. On save it also becomes the folder part of each
            // recording's relative path and the metadata file name.
            var session = Guid.NewGuid().ToString();

            var audioDev = RecordingDeviceManager.EnumerateAudioDevices().ToArray();
            // Array.IndexOf gives -1 when the stored PREF_MIC value is not in the device list, and
            // that -1 is passed on unchanged as the audio device.
            int audioDevice = Array.IndexOf(audioDev, AppSettings.Instance.GetValue<string>("PREF_MIC"));

            _mediaType = _options.RecordWebcam ? MediaType.ScreenWebcam : MediaType.Screen;

            if (_options.RecordWebcam)
            {
                _webcamPreview.Show();


                // The preview is placed on the recorded monitor; actual playback starts later in
                // StartTimedRecording.
                _webcamPreview.StartPreview(WindowLocation.Top, _options.Monitor);

                var prefResolution = AppSettings.Instance.GetValue<int>("MV_CAM_1_RES");
                var prefResolutionStream = AppSettings.Instance.GetValue<int>("MV_CAM_1_RES_STR");

                // Resolutions are listed for the chosen device index, and two preset entries with
                // indices -2 and -1 are put in front of them.
                var resolutions = RecordingDeviceManager.EnumerateWebcamResolutions((uint)_webcamIndex).ToList();

                resolutions.Insert(0, new RecordingDeviceManager.CamResolution { Index = -2, Stream = 0, Width = 133, Height = 100, Fps = 0, Name = "* SD 480P" });
                resolutions.Insert(1, new RecordingDeviceManager.CamResolution { Index = -1, Stream = 0, Width = 177, Height = 100, Fps = 0, Name = "* HD 720P" });

                // If no entry matches both the stored resolution and stream, both fall back to 0,
                // which takes the non-negative branch below.
                if (resolutions == null || !resolutions.Any(x => x.Index == prefResolution && x.Stream == prefResolutionStream))
                {
                    prefResolution = 0;
                    prefResolutionStream = 0;
                }

                _webcamResolution = prefResolution;
                _webcamResolutionStream = prefResolutionStream;

                // Presets -2 and -1 use fixed aspect ratios of 1.33 and 1.77. A non-negative value
                // reads width and height from the list entry at that position; for example, 1280
                // by 720 gives about 1.78.
                if (_webcamResolution == -2)
                {
                    _webcamPreview.AspectRatio = 1.33f;
                }
                else if (_webcamResolution == -1)
                {
                    _webcamPreview.AspectRatio = 1.77f;
                }
                else if (_webcamResolution >= 0)
                {
                    var resolution = resolutions[_webcamResolution];
                    _webcamPreview.AspectRatio = (float)resolution.Width / resolution.Height;
                }
            }

            // The session records audio and holds a single screen device. SCREEN_RESOLUTION is
            // passed as a bool that is true only when the setting equals 1. The region is null for
            // full screen, otherwise the start and end points. The webcam index and preview handle
            // are passed only when a webcam is recorded; otherwise -1 and IntPtr.Zero take their
            // place.
            _session = new RecordingSession()
            {
                Session = session,
                RecordAudio = true,
                AudioDevice = audioDevice,
                Recordings = new IRecordingDevice[]
                {
                    new ScreenRecordingDevice(_options.Monitor, AppSettings.Instance.GetValue<int>("SCREEN_RESOLUTION") == 1, audioDevice, session, _options.FullScreen ? null : new [] {_options.Start, _options.End }, _options.RecordWebcam ? _webcamIndex : -1, _webcamResolution, _options.RecordWebcam ? _webcamPreview.PlayerHandle : IntPtr.Zero),
                }
            };

            Controller = new RecordingControllerViewModel(_session)
            {
                CanCancel = true,
                CanPause = true,
                CanDraw = true,
                CanSave = true,
                DisplayStatus = true,
                AutoMinimize = true
            };


            var drawWindowType = MainViewModel.Current.GetTargetView(ViewNavigationId.DrawTools);
            // The window type comes from the view mapped to DrawTools and is built with the
            // monitor parameter overridden. If the resolved object is not a DrawWindow, the field
            // is null, which Cleanup allows for.
            _drawWindow = AppComposer.Resolve(drawWindowType, new ParameterOverrides { { "monitor", _options.Monitor } }) as DrawWindow;

            Controller.OpenDraw += (s, e) => _drawWindow.ShowTools();
            Controller.ConfirmCancel += (sender, arg) =>
            {
                MainViewModel.Current.ShowModalNotification(arg);
                // The main window is repositioned through a dispatcher call queued at background
                // priority, after the notification call has returned.
                Application.Current.Dispatcher.BeginInvoke(() => MainWindow.PositionScreen(0, 0, -1), DispatcherPriority.Background);
            };
            Controller.Cancelled += (s, e) =>
            {
                // Cleanup runs before the main window is restored and the launch view is shown.
                Cleanup();
                Application.Current.MainWindow.Show();
                Application.Current.MainWindow.WindowState = WindowState.Normal;
                MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView);
            };
            Controller.Notify += (sender, arg) =>
            {
                MainViewModel.Current.ShowModalNotification(arg);
            };

            Controller.Saved += (s, e) =>
            {
                // Cleanup runs first, so the draw tools, preview and overlay are gone before
                // metadata is built. The title and dates use local time. The instrumentation
                // duration is cut to whole seconds (12.9 becomes 12), while the metadata keeps the
                // fraction. Each recording's relative path is the session folder plus the output
                // file's name; for example, session "abc" and output "D:\rec\cam.mp4" give
                // "abc\cam.mp4".
                Cleanup();

                MainViewModel.Current.MediaMetadata = new RecordingSessionMetadata
                {
                    SessionID = _session.Session,
                    Title = "Screen Capture - " + DateTime.Now.ToString("yyyy MMM dd hh:mm:ss"),
                    MetadataVersion = 1,
                    CapturedOn = DateTime.Now,
                    LastModified = DateTime.Now,
                    Duration = this.Controller.RecordingDuration.TotalSeconds,
                    Recordings = _session.Recordings.Select(x => new RecordingSessionMedia
                    {
                        ID = x.RecordingID,
                        DeviceName = x.DeviceName,
                        MediaType = x.MediaType,
                        UploadState = UploadState.NotUploaded,
                        RelativePath = Path.Combine(_session.Session, Path.GetFileName(x.OutputFile)),
                    }).ToArray(),
                    ClientData = new RecordingSessionClientMetaData()
                    {
                        IsEdited = false,
                    }
                };

                // send instrumentation events
                AppComposer.Resolve<IInstrumentation>().LogVideoUsage(new VideoUsage
                {
                    Duration = (int)this.Controller.RecordingDuration.TotalSeconds,
                    Slides = 0,
                    Streams = 1,
                    VideoType = _mediaType.ToString(),
                });


                //Save the metadata file
                RecordingSessionMetadata.SaveToFile<RecordingSessionMetadata>(MainViewModel.Current.MediaMetadata, Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), _session.Session + ".xml"));


                // The metadata is stored on MainViewModel and written to MEDIA_STORAGE_LOCATION as
                // the session name plus ".xml" before the edit flow is created from it.
                var flow = EditFlowItem.CreateFlow(MainViewModel.Current.MediaMetadata);
                flow.Activate();

            };

            CmdCancel = new DelegateCommand(() =>
            {
                // The countdown window is closed and cleared first, so the command needs it still
                // open. Once RecordingStarted is true, nothing more happens. Before that, the
                // webcam preview is stopped, Cleanup runs and the launch view is shown.
                _countdownWindow.Close();
                _countdownWindow = null;

                if (!RecordingStarted)
                {
                    if (_options.RecordWebcam)
                    {
                        RecordingDeviceManager.StopWebcamPreview(_webcamIndex);
                    }

                    Cleanup();
                    MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView);
                }
            });

            if (!_options.FullScreen)
            {
                _rectangleGraphics = new RectangleGraphics()
                {
                    SelectedScreenIndex = _options.Monitor,
                    StartPoint = _options.Start,
                    EndPoint = _options.End,
                };
                // The overlay exists only for region capture; Cleanup calls UnInitialize on it
                // when it was created.
                _rectangleGraphics.Initialize();
            }
        }

        private void Cleanup()
        {
            // Each part is checked for null because the draw window cast can yield null, the
            // overlay exists only for region capture, and the countdown window is cleared once
            // closed.
            if (_drawWindow != null)
            {
                _drawWindow.HideTools(true);
                _drawWindow.Close();
            }
            if (_webcamPreview != null)
            {
                _webcamPreview.Hide();
            }
            if (_rectangleGraphics != null)
            {
                _rectangleGraphics.UnInitialize();
            }
            if (_countdownWindow != null)
            {
                _countdownWindow.Close();
                _countdownWindow = null;
            }
        }



        public RecordingControllerViewModel Controller
        {
            get { return _controller; }
            set { _controller = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public int Countdown
        {
            get { return _countdown; }
            set { _countdown = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public bool RecordingStarted
        {
            get { return _recordingStarted; }
            set { _recordingStarted = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public ICommand CmdCancel
        {
            get { return _cmdCancel; }
            set { _cmdCancel = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public void StartTimedRecording()
        {
            // The countdown view model is built with 5 and allows drawing and pausing, and it is
            // not a presentation.
            var countdownCtx = new CountdownViewModel(5)
            {
                CanDraw = true,
                CanPause = true,
                IsPresentation = false,
            };

            _countdownWindow = new Countdown();
            _countdownWindow.DataContext = countdownCtx;

            if (_options.RecordWebcam)
            {
                // start playing the webcam preview
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    // Queued at background priority, so it runs after the window changes below. If
                    // StartWebcamPreview returns false, the countdown stops, the main window
                    // returns, a modeless error naming the webcam is shown, and CmdCancel cleans
                    // up.
                    if (RecordingDeviceManager.StartWebcamPreview(
                        _webcamPreview.PlayerHandle,
                        _webcamResolutionStream,
                        _webcamResolution,
                        _webcamIndex) == false)
                    {
                        // something when wrong re:previewing the selected webcam. just cancel rather then try to recover
                        countdownCtx.StopCountdown();
                        Application.Current.MainWindow.Show();

                        MainViewModel.Current.ShowModelessNotification(
                            UserInteractionEventArg.ModelessNotificationType.Error,
                            string.Format(LocalizationManager.GetValue("WebcamOption_BusyNotResponding"), _webcamName),
                            string.Format(LocalizationManager.GetValue("WebcamOption_BusyNotResponding"), _webcamName), 0);

                        CmdCancel.Execute(null);
                    }
                }));
            }

            // The main window stays hidden while the countdown runs and is shown again on
            // completion or cancel.
            Application.Current.MainWindow.Hide();
            _countdownWindow.Show();
            countdownCtx.StartCountdown();

            countdownCtx.CountdownComplete += (s, e) =>
            {

                Application.Current.MainWindow.Show();

                // hide / close the countdown window
                _countdownWindow.Close();
                // Cleared so Cleanup, which also checks this field, does not close the window
                // again.
                _countdownWindow = null;
                MainViewModel.Current.TitleBarMessageText = LocalizationManager.GetValue("S_Recoding") + " " + LocalizationManager.GetValue("S_ScreenCapture");

                // stop the preview so the device can be used 
                if (_options.RecordWebcam)
                {
                    RecordingDeviceManager.StopWebcamPreview(_webcamIndex);
                }

                // RecordingStarted is set before StartRecording, so a later CmdCancel skips its
                // cleanup branch.
                RecordingStarted = true;
                Controller.StartRecording();

                // The main window is minimized only after recording has started.
                MainWindow.MainWindowInstance.WindowState = WindowState.Minimized;
            };

            countdownCtx.CountdownCancelled += (s, e) =>
            {
                // A cancelled countdown goes through CmdCancel, which closes the countdown window
                // and, since recording has not started, cleans up and returns to the launch view.
                Application.Current.MainWindow.Show();

                // cancel
                CmdCancel.Execute(null);
            };
        }
    }
}
