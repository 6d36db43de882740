/*
 * Drives an audio-only recording of the preferred microphone. The constructor builds a one-device
 * RecordingSession, wraps it in a RecordingControllerViewModel and routes its cancel, notify and
 * save events to MainViewModel.Current. StartTimedRecording starts a five-second countdown on a
 * one-second DispatcherTimer, and when it reaches zero the controller starts recording. CmdCancel
 * leaves for the launch view only while the countdown is still running. On save, the session is
 * turned into metadata, usage is logged, the metadata is written as XML to media storage, and an
 * edit flow is opened.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Prinera.Client.Commands;
using Prinera.Client.Flows;
using Prinera.Client.Utilities;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.ViewModel.Edit;
using Prinera.Client.ViewModel.MultiVideo;
using Prinera.Client.ViewModel.MultiVideo.Devices;
using Prinera.Client.Views;
using Prinera.Contracts;
using Prinera.Contracts.Instrumentation;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Metadata;
using Prinera.Utilities.Localization;

namespace Prinera.Client.ViewModel
{
    /// <summary>
    /// Controls the audio capture and screen recording components
    /// </summary>
    public class AudioRecordingController : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Shared by the controller view model and the Saved handler; its Session GUID string names
        /// the metadata XML file and is the folder part of each media RelativePath.
        /// </summary>
        readonly RecordingSession _session;
        /// <summary>
        /// Runs only after StartTimedRecording; each tick takes one from Countdown.
        /// </summary>
        readonly DispatcherTimer _timer;
        private int _countdown;
        private bool _recordingStarted;
        private ICommand _cmdCancel;
        private RecordingControllerViewModel _controller;

        #endregion

        public AudioRecordingController()
        {
            MainViewModel.Current.TitleBarMessageText = LocalizationManager.GetValue("S_RecordingStartingTitle");

            // A new GUID string per controller, so each recording gets its own metadata file and
            // relative folder.
            var session = Guid.NewGuid().ToString();

            // Turns the stored PREF_MIC preference into a device index; the same index is used for
            // the session's AudioDevice and for its single AudioDevice recording.
            var micIndex = RecordingDeviceManager.GetMicIndex(AppSettings.Instance.GetValue<string>("PREF_MIC"));

            // Recordings has exactly one entry, so the saved metadata lists one media item and the
            // usage log reports Streams = 1.
            _session = new RecordingSession
            {
                Session = session,
                RecordAudio = true,
                AudioDevice = micIndex,
                Recordings = new[] { new AudioDevice(micIndex, session) },
            };

            // prepare controls
            Controller = new RecordingControllerViewModel(_session)
            {
                CanCancel = true,
                CanPause = true,
                CanDraw = false,
                CanSave = true,
                DisplayStatus = true,
            };

            // setup events
            Controller.ConfirmCancel += (object sender, UserInteractionEventArg arg) =>
            {
                // The notification is shown first, then a call that moves the main window is
                // queued at Background priority, so it runs after the dispatcher's pending
                // higher-priority work.
                MainViewModel.Current.ShowModalNotification(arg);

                ////bring main window to front
                Application.Current.Dispatcher.BeginInvoke(
                    new Action(() => MainWindow.PositionScreen(0, 0, -1)),
                    DispatcherPriority.Background);
            };

            // After a confirmed cancel during recording, the user goes back to the main launch
            // view.
            Controller.Cancelled += (sender, args) => MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView, null);

            Controller.Notify += (sender, arg) => MainViewModel.Current.ShowModalNotification(arg);
            Controller.Saved += (sender, args) =>
            {
                // The title joins the media type name with the local time in the format "yyyy MMM
                // dd hh:mm:ss"; Duration is the controller's RecordingDuration in seconds, and
                // each RelativePath is the session id joined with the output file name.
                MainViewModel.Current.MediaMetadata =
                    new RecordingSessionMetadata()
                    {
                        SessionID = _session.Session,
                        Title = MediaType.Audio + " - " + DateTime.Now.ToString("yyyy MMM dd hh:mm:ss"),
                        MetadataVersion = 1,
                        CapturedOn = DateTime.Now,
                        LastModified = DateTime.Now,
                        Duration = Controller.RecordingDuration.TotalSeconds,
                        Recordings = _session.Recordings.Select(x => new RecordingSessionMedia
                        {
                            ID = x.RecordingID,
                            DeviceName = x.DeviceName,
                            MediaType = x.MediaType,
                            UploadState = UploadState.NotUploaded,
                            RelativePath = Path.Combine(_session.Session, Path.GetFileName(x.OutputFile)),
                        }).ToArray(),
                        ClientData = new RecordingSessionClientMetaData
                        {
                            IsEdited = false,
                        }
                    };

                // The int cast drops the fraction, so a 12.8-second recording is logged as 12.
                AppComposer.Resolve<IInstrumentation>().LogVideoUsage(new VideoUsage
                {
                    Duration = (int)Controller.RecordingDuration.TotalSeconds,
                    Slides = 0,
                    Streams = 1,
                    VideoType = MediaType.Audio.ToString()
                });

                // Must follow the MediaMetadata assignment above, because it saves that object to
                // MEDIA_STORAGE_LOCATION as "<session>.xml".
                RecordingSessionMetadata.SaveToFile(MainViewModel.Current.MediaMetadata, Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), _session.Session + ".xml"));

                // The edit flow is built from the metadata that was just saved, so editing starts
                // on this session.
                var editFlow = EditFlowItem.CreateFlow(MainViewModel.Current.MediaMetadata);
                editFlow.Activate();
            };

            // timer
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

            // commands
            CmdCancel = new DelegateCommand(() =>
            {
                // Once recording has begun this command does nothing; from then on cancelling goes
                // through the controller's own Cancelled event.
                if (RecordingStarted) return;

                // The timer is stopped before navigating away, so no later tick can start a
                // recording after the view has been left.
                _timer.Stop();
                MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView, null);
            });

            // timer handler
            _timer.Tick += (sender, args) =>
            {
                // The setter raises a change notification, so the view can show 4, 3, 2, 1 and 0
                // as the ticks arrive.
                Countdown -= 1;

                //start recording
                if (Countdown != 0) return;

                // Stopping here keeps Countdown at zero; without it later ticks would push it
                // negative, and the zero check would never pass again.
                _timer.Stop();

                MainViewModel.Current.TitleBarMessageText = LocalizationManager.GetValue("S_Recoding") + " " +
                                                            LocalizationManager.GetValue("S_AudioCapture");

                // Set before StartRecording, so CmdCancel is already a no-op when recording
                // begins.
                RecordingStarted = true;
                Controller.StartRecording();
            };
        }

        #region Proxy Properties

        /// <summary>
        /// Each setter here stores its value and then passes the name of the running accessor to
        /// FirePropertyChangedEvent.
        /// </summary>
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

        #endregion

        #region Commands

        public ICommand CmdCancel
        {
            get { return _cmdCancel; }
            set { _cmdCancel = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Recording begins after five ticks, about five seconds; until then CmdCancel can abort.
        /// </summary>
        public void StartTimedRecording()
        {
            Countdown = 5;
            _timer.Start();
        }

        #endregion
    }
}
