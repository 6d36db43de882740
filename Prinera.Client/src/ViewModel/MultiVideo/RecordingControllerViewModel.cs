/*
 * Runs one recording session from the controller UI. It starts every device in the session, counts
 * elapsed seconds on a timer, enforces a minimum, warning and maximum duration, watches free
 * memory and device removal, and ends the session either by saving or by cancelling. Commands,
 * global hot keys, the timers and the device-removal handler all lead into SaveRecordings or
 * CancelRecording. SaveRecordings returns early unless IsActive is set and clears it first, and
 * CancelRecording clears it in a dispatched step, so later timer, memory and device callbacks see
 * the session as ended. The constructor only wires handlers and commands, and StartRecording must
 * be called to begin capture.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Prinera.Client.Commands;
using Prinera.Client.Utilities;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.ViewModel.MultiVideo.Devices;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Metadata;
using Prinera.UI.Core.MediaManager;
using Prinera.Client.ViewModel.Abstraction;
using System.Windows.Threading;
using Prinera.Utilities.PInvoke;
using Prinera.Utilities.General;
using System.Windows.Forms;
using System.Timers;
using Timer = System.Timers.Timer;
using Application = System.Windows.Application;
using SystemInformation = Prinera.Utilities.General.SystemInformation;
using System.Drawing;
using Prinera.Utilities.Localization;
using Microsoft.Practices.ObjectBuilder2;


namespace Prinera.Client.ViewModel.MultiVideo
{
    /// <summary>
    /// View model behind the recording controller; every bindable setter raises its change
    /// notification through FirePropertyChangedEvent from ViewModelBase.
    /// </summary>
    public class RecordingControllerViewModel : ViewModelBase
    {
        /// <summary>
        /// Raised by CmdDraw and, when CanDraw was true at StartRecording, by the Alt+D hot key.
        /// </summary>
        public event EventHandler OpenDraw;
        /// <summary>
        /// Raised once every device has saved, or only after audio mixing has finished when system
        /// audio was recorded.
        /// </summary>
        public event EventHandler Saved;
        /// <summary>
        /// Raised from the dispatched part of CancelRecording after each device's CancelRecording
        /// has run or thrown.
        /// </summary>
        public event EventHandler Cancelled;
        /// <summary>
        /// Carries modeless messages for the view; it is raised on the UI thread and also from the
        /// low-memory background task, so handlers may run on either.
        /// </summary>
        public event EventHandler<UserInteractionEventArg> Notify;
        /// <summary>
        /// Carries the modal OK/Cancel question built in ShowCancelConfirmation; the handler
        /// reports the chosen action through ActionDoneCallback.
        /// </summary>
        public event EventHandler<UserInteractionEventArg> ConfirmCancel;

        /// <summary>
        /// Elapsed time the recording must reach before OnElapsedTime sets CanSave.
        /// </summary>
        private readonly TimeSpan _miniumDuration = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Distance before the maximum at which the one-time limit warning fires; with a 300 second
        /// limit the warning comes when the tick sees 290 seconds.
        /// </summary>
        private readonly TimeSpan _warningDuration = TimeSpan.FromSeconds(10);

        /// <summary>
        /// The controlled session: its Recordings list, AudioDevice and RecordAudio flag are read
        /// by every start, pause, resume, save and cancel step.
        /// </summary>
        protected readonly RecordingSession _recordings;
        /// <summary>
        /// Raises OnDeviceRemoved; registered in the constructor and unregistered by both
        /// SaveRecordings and CancelRecording.
        /// </summary>
        private readonly IDeviceDetectionHelper _deviceDetectionHelper;
        /// <summary>
        /// Read once from the APP_USER_RECORD_TIME_LIMIT setting, in seconds.
        /// </summary>
        private readonly TimeSpan _maximumDuration;
        /// <summary>
        /// _maximumDuration minus _warningDuration; a limit under 10 seconds makes this negative,
        /// so the warning condition already holds on the first tick.
        /// </summary>
        private readonly TimeSpan _warningTrigger;


        private ICommand _cmdPause;

        public ICommand CmdPause
        {
            get { return _cmdPause; }
            set { _cmdPause = value; FirePropertyChangedEvent(nameof(CmdPause)); }
        }

        private ICommand _cmdResume;

        public ICommand CmdResume
        {
            get { return _cmdResume; }
            set { _cmdResume = value; FirePropertyChangedEvent(nameof(CmdResume)); }
        }

        private ICommand _cmdDraw;

        public ICommand CmdDraw
        {
            get { return _cmdDraw; }
            set { _cmdDraw = value; FirePropertyChangedEvent(nameof(CmdDraw)); }
        }

        private ICommand _cmdSave;

        public ICommand CmdSave
        {
            get { return _cmdSave; }
            set { _cmdSave = value; FirePropertyChangedEvent(nameof(CmdSave)); }
        }

        private ICommand _cmdCancel;

        public ICommand CmdCancel
        {
            get { return _cmdCancel; }
            set { _cmdCancel = value; FirePropertyChangedEvent(nameof(CmdCancel)); }
        }

        private bool _isPaused;

        /// <summary>
        /// Set by PauseRecording and ResumeRecording before their CanPause check; the Alt+P hot key
        /// reads it to decide whether to pause or resume.
        /// </summary>
        public bool IsPaused
        {
            get { return _isPaused; }
            set { _isPaused = value; FirePropertyChangedEvent(nameof(IsPaused)); }
        }

        private TimeSpan _recordingDuration;

        /// <summary>
        /// Advanced by one second per tick in OnElapsedTime; the tick timer is stopped while
        /// paused, so paused time is not counted.
        /// </summary>
        public TimeSpan RecordingDuration
        {
            get { return _recordingDuration; }
            set { _recordingDuration = value; FirePropertyChangedEvent(nameof(RecordingDuration)); }
        }

        private bool _canDraw;

        /// <summary>
        /// Read in RegisterHotkeys to decide whether Alt+D is registered, and read again each time
        /// the hot key fires.
        /// </summary>
        public bool CanDraw
        {
            get { return _canDraw; }
            set { _canDraw = value; FirePropertyChangedEvent(nameof(CanDraw)); }
        }

        private bool _canCancel;

        public bool CanCancel
        {
            get { return _canCancel; }
            set { _canCancel = value; FirePropertyChangedEvent(nameof(CanCancel)); }
        }

        private bool _displayStatus;

        public bool DisplayStatus
        {
            get { return _displayStatus; }
            set { _displayStatus = value; FirePropertyChangedEvent(nameof(DisplayStatus)); }
        }

        private bool _canSave;

        public bool CanSave
        {
            get { return _canSave; }
            set { _canSave = value; FirePropertyChangedEvent(nameof(CanSave)); }
        }

        /// <summary>
        /// Keeps the limit warning to one showing per instance; nothing in OnElapsedTime clears it.
        /// </summary>
        private bool _warningShown;

        /// <summary>
        /// Exposes the one-second minimum to bindings; the constructor raises its change
        /// notification once.
        /// </summary>
        public TimeSpan MinimumDuration
        {
            get { return _miniumDuration; }
        }

        /// <summary>
        /// Alt+P hot key, created only when CanPause is true at StartRecording; UnregisterHotkeys
        /// skips it while null.
        /// </summary>
        private HotKey _pausePlayHotKey;

        /// <summary>
        /// Alt+D hot key, created only when CanDraw is true at StartRecording.
        /// </summary>
        private HotKey _drawHotKey;

        /// <summary>
        /// Wires everything but starts no capture: it builds the device-loss check for this
        /// session, subscribes to device removal and registers for notifications, hooks both timers
        /// and creates the commands.
        /// </summary>
        public RecordingControllerViewModel(RecordingSession session)
        {
            _logger = AppComposer.Resolve<ILogger>();
            // Keeps the session's webcam entries for StartPreviews and StopPreviews.
            _webcams = session.Recordings.Where(x => x.MediaType == MediaType.Webcam).Select(x => x as WebcamRecordingDevice).ToArray();

            // Chosen once from the shape of the session (single webcam, single audio, single
            // screen, or several devices) so each removal event just runs the matching check.
            var devCheckCall = GetDeviceCheckDelegate(session);

            _deviceDetectionHelper = AppComposer.Resolve<IDeviceDetectionHelper>();
            // Removal events are ignored unless a recording is active. Otherwise the interface
            // record is copied to unmanaged memory, because the screen check takes a pointer, and
            // its name is extracted before the check is deferred.
            _deviceDetectionHelper.OnDeviceRemoved += (object sender, DeviceNotificationEventArgs args) =>
            {
                if (!IsActive) return;
                _logger.Log("RecordingControllerViewModel: Some device loss detected!");
                var dev_bcast_hdr = args.DevBroadcastHdr;
                _logger.Log($"RecordingControllerViewModel: DevBroadcastHdr[dbcc_devicetype={dev_bcast_hdr.dbcc_devicetype};dbcc_reserved={dev_bcast_hdr.dbcc_reserved};dbcc_size={dev_bcast_hdr.dbcc_size}");

                var dev_bcast_intf = args.DevBroadcastInterface;
                // The copy outlives this handler: it is handed to the deferred check and freed
                // there after the check returns.
                nint lpCopy = Marshal.AllocHGlobal(Marshal.SizeOf(dev_bcast_intf));
                Marshal.StructureToPtr(dev_bcast_intf, lpCopy, false);

                // dbcc_name is a fixed character buffer; the characters up to the first null form
                // the name compared against each webcam's DBCCName.
                var devname = new string(dev_bcast_intf.dbcc_name.TakeWhile(x => x != '\0').ToArray());
                _logger.Log($"RecordingControllerViewModel:[dbcc_name={devname}]");

                // The check runs one second after the event, on the dispatcher thread, and is
                // skipped if the session ended in the meantime.
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(1000);
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        if (!IsActive) return;
                        // True means a device this session records from is gone; the session is
                        // then saved, not cancelled.
                        var result = devCheckCall(lpCopy, devname);
                        Marshal.FreeHGlobal(lpCopy);

                        if (!result)
                        {
                            _logger.Log("RecordingControllerViewModel: Device loss won't affect recording, recording will continue");
                            return;
                        }

                        _logger.Log($"RecordingControllerViewModel: A recording device has been unplugged. Stoppign the recording...");

                        SaveRecordings();
                    }));
                });

            };

            // Registration comes after the handler is attached; UnRegisterDevices in
            // SaveRecordings and CancelRecording undoes it.
            _deviceDetectionHelper.RegisterDeviceNotification();

            _recordings = session;
            // The setting is whole seconds; for example 600 gives a ten-minute maximum and,
            // through _warningTrigger, a warning at 9:50.
            _maximumDuration = TimeSpan.FromSeconds(AppSettings.Instance.GetValue<int>("APP_USER_RECORD_TIME_LIMIT"));
            _warningTrigger = _maximumDuration - _warningDuration;
            // Both System.Timers timers raise Elapsed on thread-pool threads; OnElapsedTime
            // marshals its work to the dispatcher with Invoke, while OnRamTimer runs CheckMemory
            // on the pool thread.
            _ramTimer.Elapsed += new ElapsedEventHandler(OnRamTimer);
            _recordingTimer.Elapsed += OnElapsedTime;
            CmdPause = new DelegateCommand(PauseRecording);
            // Resumes and, with AutoMinimize, minimizes the controller window, or the main window
            // when Window is null.
            CmdResume = new DelegateCommand(() =>
            {
                _logger.Log("RecordingControllerViewModel: CmdResume");
                ResumeRecording();
                if (AutoMinimize)
                {
                    if (Window != null) Window.WindowState = WindowState.Minimized;
                    else Application.Current.MainWindow.WindowState = WindowState.Minimized;
                }
            });
            // Hides the controls first, even when the session is no longer active, then shows a
            // ten-second saving notice and queues SaveRecordings at Background priority, which WPF
            // runs after pending Render work, so the notice and hidden controls are drawn before
            // the save starts.
            CmdSave = new DelegateCommand(() =>
            {
                ShowControls = false;
                if (!IsActive)
                {
                    _logger.Log("RecordingControllerViewModel: CmdSave - Not Active - Skipping");
                    return;
                }
                _logger.Log("RecordingControllerViewModel: CmdSave");

                // The title is joined from three localized parts with a localized space in the
                // middle.
                var title = LocalizationManager.GetValue("S_Save") + LocalizationManager.GetValue("S_SpaceText") + LocalizationManager.GetValue("S_Recoding");
                OnNotify(new UserInteractionEventArg
                {
                    TypeOfModelessNotification = UserInteractionEventArg.ModelessNotificationType.Warning,
                    Title = title,
                    Message = LocalizationManager.GetValue("S_SavingRecording"),
                    AutoCloseTimeoutSecs = 10
                });
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(SaveRecordings));
            });
            // Pauses before asking, so capture stops while the confirmation is open; choosing the
            // dialog's Cancel action resumes it.
            CmdCancel = new DelegateCommand(() =>
            {
                _logger.Log("RecordingControllerViewModel: CmdCancel");
                PauseRecording();
                ShowCancelConfirmation();
            });
            CmdDraw = new DelegateCommand(OnOpenDraw);
            RecordingDuration = TimeSpan.FromSeconds(0);
            ShowControls = true;
            FirePropertyChangedEvent(nameof(MinimumDuration));
        }


        /// <summary>
        /// Ticks once per second to advance RecordingDuration and check the duration limits.
        /// </summary>
        private Timer _recordingTimer = new Timer(1000);

        /// <summary>
        /// Checks available memory once a minute; CheckMemory stops it for the length of a
        /// low-memory countdown and restarts it if memory recovers.
        /// </summary>
        private Timer _ramTimer = new Timer(60 * 1000);

        private bool _active;

        /// <summary>
        /// True from StartRecording until SaveRecordings or the dispatched part of CancelRecording
        /// clears it; device, memory, save and confirmation callbacks test it to find whether the
        /// session already ended.
        /// </summary>
        public bool IsActive
        {
            get { return _active; }
            set { _active = value; FirePropertyChangedEvent(nameof(IsActive)); }
        }


        private bool _showControls;

        /// <summary>
        /// Cleared by the save command, by reaching the time limit and before a low-memory
        /// autosave.
        /// </summary>
        public bool ShowControls
        {
            get { return _showControls; }
            set { _showControls = value; FirePropertyChangedEvent(nameof(ShowControls)); }
        }


        private bool _canPause;

        /// <summary>
        /// Gates both pause and resume work and the Alt+P hot key; when false, pausing or resuming
        /// only changes IsPaused.
        /// </summary>
        public bool CanPause
        {
            get { return _canPause; }
            set { _canPause = value; FirePropertyChangedEvent(nameof(CanPause)); }
        }


        /// <summary>
        /// When set, resuming minimizes the window and pausing by hot key restores it to normal.
        /// </summary>
        public bool AutoMinimize
        {
            get;
            set;
        }

        /// <summary>
        /// Window to minimize, restore or take off topmost; when null, the application's main
        /// window is used instead.
        /// </summary>
        public Window Window
        {
            get;
            set;
        }

        private ILogger _logger;

        private WebcamRecordingDevice[] _webcams;

        private bool isMixingAudio = false;
        /// <summary>
        /// Set when SaveRecordings begins mixing system audio into the saved recordings.
        /// </summary>
        public bool IsMixingAudio
        {
            get { return isMixingAudio; }
            set { isMixingAudio = value; FirePropertyChangedEvent(nameof(IsMixingAudio)); }
        }


        private int audioMixProgress = 0;

        /// <summary>
        /// Overall mix percentage across all devices; the formula is traced in the mix loop of
        /// SaveRecordings.
        /// </summary>
        public int AudioMixProgress
        {
            get { return audioMixProgress; }
            set { audioMixProgress = value; FirePropertyChangedEvent(nameof(AudioMixProgress)); }
        }



        /// <summary>
        /// Marks the session active, flags the media controller as recording and listens for its
        /// stop, registers hot keys, then starts every device. Any exception from muting, starting
        /// or waiting for streams is logged, shown as an error, and the session is cancelled
        /// without a second notice.
        /// </summary>
        public void StartRecording()
        {
            IsActive = true;
            MainViewModel.Current.MediaControllerInstance.IsCurrentlyRecording = true;
            MainViewModel.Current.MediaControllerInstance.RecordingStopped += OnMediaControllerRecordingStopped;
            RegisterHotkeys();
            RecordingDuration = TimeSpan.FromSeconds(0);

            try
            {
                // Mutes the session's audio device when audio is not being recorded and unmutes it
                // otherwise; SaveRecordings and CancelRecording unmute it again.
                RecordingDeviceManager.MuteAudio(!_recordings.RecordAudio, _recordings.AudioDevice);
                if (!_recordings.RecordAudio)
                {
                    // When audio was muted, waits one second before any device starts.
                    Thread.Sleep(1000);
                }

                foreach (var rec in _recordings.Recordings)
                {
                    rec.StartRecording();
                    _logger.Trace($"RecordingControllerViewModel: Recording started at {DateTime.Now.ToString("hh:mm:ss")}");
                }


                // Multi-video devices are polled once a second until all report a ready stream,
                // then each receives its token; the calling thread blocks until then.
                var multiVideos = _recordings.Recordings.Where(x => x.IsMultiVideo).ToArray();
                if (multiVideos.Any())
                {
                    while (!multiVideos.All(x => x.IsStreamReady()))
                        Thread.Sleep(1000);

                    foreach (var mV in multiVideos)
                        mV.SetMultiVideoToken();
                }

                // Timers start only after every device is running, so RecordingDuration counts
                // from here; CheckMemory runs once at once instead of waiting a full minute.
                _recordingTimer.Start();
                _ramTimer.Start();
                CheckMemory();
            }
            catch (Exception ex)
            {
                _logger.LogError("RecordingControllerViewModel : Exception during start recording", ex);
                OnNotify(new UserInteractionEventArg
                {
                    TypeOfModelessNotification = UserInteractionEventArg.ModelessNotificationType.Error,
                    Title = LocalizationManager.GetValue("Controller_ErrorStartRecording"),
                    Message = LocalizationManager.GetValue("Controller_ErrorStartRecording"),
                    AutoCloseTimeoutSecs = 0
                });

                // Invoke runs CancelRecording synchronously on the dispatcher; false suppresses
                // the cancel notice so only the error notice shows.
                Application.Current.Dispatcher.Invoke(() => CancelRecording(false));
            }
        }

        /// <summary>
        /// Starts a preview for each webcam using its camera handle, stream, resolution index and
        /// device.
        /// </summary>
        public void StartPreviews()
        {
            _webcams.ForEach(x => RecordingDeviceManager.StartWebcamPreview(x.Preview.CameraHandle, x.Resolution.Stream, x.Resolution.Index, x.Device));
        }

        /// <summary>
        /// Stops each webcam's preview by its device.
        /// </summary>
        public void StopPreviews()
        {
            _webcams.ForEach(x => RecordingDeviceManager.StopWebcamPreview(x.Device));
        }
        #region commands

        private void OnOpenDraw()
        {
            OpenDraw?.Invoke(this, EventArgs.Empty);
        }

        private void OnSave()
        {
            Saved?.Invoke(this, EventArgs.Empty);
        }

        private void OnCancel()
        {
            Cancelled?.Invoke(this, EventArgs.Empty);
        }

        private void OnNotify(UserInteractionEventArg e)
        {
            Notify?.Invoke(this, e);
        }

        private void OnConfirmCancel(UserInteractionEventArg e)
        {
            ConfirmCancel?.Invoke(this, e);
        }

        #endregion

        #region internals

        /// <summary>
        /// Minute tick of _ramTimer; runs the same check StartRecording runs once at start.
        /// </summary>
        private void OnRamTimer(object sender, ElapsedEventArgs args)
        {
            CheckMemory();
        }

        /// <summary>
        /// Determines if system is running low on available memory
        /// </summary>
        private void CheckMemory()
        {
            // Under 500 MiB available counts as low; a negative value is not counted as low.
            Func<bool> isLowMem = () =>
            {
                var available = SystemInformation.GetPhysicalAvailableMemoryInMiB();
                _logger.Log($"RecordingControllerViewModel: Available Memory = {available} MB");
                return available >= 0 && available < 500;
            };

            //If low on memory, check again in few seconds before taking measures
            if (isLowMem())
            {
                _logger.Log("RecordingControllerViewModel: Detected Low Memory");

                // Stopping the minute timer keeps a second countdown from starting while this one
                // runs; the countdown restarts it if memory recovers.
                _ramTimer.Stop();

                // Countdown on a background task: warn with two minutes left, wait a minute and
                // recheck; warn with one minute left, wait and recheck; if still low, hide the
                // controls and save. It ends early when the session has ended or memory has
                // recovered.
                Task.Factory.StartNew(() =>
                {

                    int waitPeriod = 1000 * 60;

                    string lowmemTitle = LocalizationManager.GetValue("Recording_LowMemory");
                    string lowmemMsg = LocalizationManager.GetValue("Recording_LowMemoryMsg");
                    // Shows a tray balloon for 30 seconds with the remaining minutes filled into
                    // the localized message, and also raises Notify when the session includes a
                    // chat recording; the icon is returned so it can be removed later.
                    Func<int, NotifyIcon> notif = (timeRem) =>
                    {

                        string msg = string.Format(lowmemMsg, timeRem);
                        var notifMessage = new NotifyIcon();
                        notifMessage.Visible = true;
                        // The tray icon is taken from the running assembly's file.
                        notifMessage.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Reflection.Assembly.GetExecutingAssembly().Location);
                        notifMessage.ShowBalloonTip(30000, lowmemTitle, msg, ToolTipIcon.Warning);
                        if (_recordings.Recordings.Any(x => x.MediaType == MediaType.Chat))
                        {
                            OnNotify(new UserInteractionEventArg
                            {
                                TypeOfModelessNotification = UserInteractionEventArg.ModelessNotificationType.Warning,
                                Title = LocalizationManager.GetValue("Recording_LowMemoryMsg"),
                                Message = LocalizationManager.GetValue("Recording_LowMemory") + " - " + msg,
                                AutoCloseTimeoutSecs = 0
                            });
                        }

                        return notifMessage;
                    };

                    //Start minute countdown
                    _logger.Log("RecordingControllerViewModel: Recording will stop in 2 min");
                    // notif(2) fills 2 into the message, the minutes left before autosave.
                    var notifMsg = notif(2);

                    Thread.Sleep(waitPeriod);

                    //Close first notification
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
                    {
                        // The balloon's icon is hidden, detached and disposed on the dispatcher so
                        // its tray entry goes away.
                        notifMsg.Visible = false;
                        notifMsg.Icon = null;
                        notifMsg.Dispose();
                    }));

                    //Exit if recording aborted by user
                    if (!IsActive) return;



                    //Recheck of no longer running low on mem
                    if (!isLowMem())
                    {
                        // Memory recovered: resume the once-a-minute checks and end this
                        // countdown.
                        _logger.Log("RecordingControllerViewModel: No longer running on low mem. Rec will continue");
                        _ramTimer.Start();
                        return;
                    }

                    //Show second notification
                    _logger.Log("RecordingControllerViewModel: Recording will stop in 1 min");
                    // Second warning, with one minute left.
                    notifMsg = notif(1);

                    Thread.Sleep(waitPeriod);

                    //Close notif
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
                    {
                        // Same removal as the first notification.
                        notifMsg.Visible = false;
                        notifMsg.Icon = null;
                        notifMsg.Dispose();
                    }));

                    //Exit if recording aborted by user
                    if (!IsActive) return;

                    //Recheck of no longer running low on mem
                    if (!isLowMem())
                    {
                        // Recovered on the second recheck: resume minute checks and stop.
                        _logger.Log("RecordingControllerViewModel: No longer running on low mem. Rec will continue");
                        _ramTimer.Start();
                        return;
                    }

                    //Autosave
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() => { ShowControls = false; }));
                    // Two minutes after first detection and still low: the controls are hidden at
                    // Render priority and the save is queued at Background priority, so the hide
                    // is processed first.
                    _logger.Log("RecordingControllerViewModel: Still low on memory after 2 min. Auto-Saving recording.");
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)SaveRecordings);
                });
            }
        }

        /// <summary>
        /// Runs on a timer thread and does all its work synchronously on the dispatcher. Each check
        /// uses the duration before this tick's increment, so with a 60 second limit the save is
        /// triggered on the tick that sees 60, which is the 61st tick.
        /// </summary>
        private void OnElapsedTime(object sender, ElapsedEventArgs args)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Becomes true on the tick that sees one second, the second tick.
                if (_recordingDuration >= _miniumDuration)
                {
                    CanSave = true;
                }

                //Max recording time limit exceeded
                if (_recordingDuration >= _maximumDuration)
                {
                    // Reaching the limit hides the controls, shows a notice and queues the save. A
                    // further tick before SaveRecordings stops the timer queues another call,
                    // which returns early because IsActive is by then false.
                    ShowControls = false;
                    OnNotify(new UserInteractionEventArg
                    {
                        TypeOfModelessNotification = UserInteractionEventArg.ModelessNotificationType.Information,
                        Title = LocalizationManager.GetValue("Controller_LimitExceeded"),
                        Message = $"{LocalizationManager.GetValue("Controller_LimitExceeded")} {LocalizationManager.GetValue("S_SavingRecording")}",
                        AutoCloseTimeoutSecs = 10
                    });

                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(SaveRecordings));
                }

                //Almost exceeding max
                else if (!_warningShown && _recordingDuration >= _warningTrigger)
                {
                    // Shown once; the message receives the limit in whole minutes, for example 600
                    // seconds gives 10.
                    _warningShown = true;
                    var warningTitle = LocalizationManager.GetValue("S_RecordingLimitWarningTitle");
                    var warningMsg = LocalizationManager.GetValue("S_RecordingLimitWarning");
                    OnNotify(new UserInteractionEventArg
                    {
                        TypeOfModelessNotification = UserInteractionEventArg.ModelessNotificationType.Information,
                        Title = warningTitle,
                        Message = string.Format(warningMsg, Math.Round(_maximumDuration.TotalMinutes)),
                        AutoCloseTimeoutSecs = 10
                    });
                }
                // Incremented through the property so bindings see the new value.
                RecordingDuration = _recordingDuration.Add(TimeSpan.FromSeconds(1));
            });
        }

        // Closing or signing out stops through MediaController.StopRecording and waits for RecordingEnded.
        private void OnMediaControllerRecordingStopped(object sender, EventArgs e)
        {
            // Reacts only while active, so a stop arriving after save or cancel is ignored;
            // cancels without a notice.
            if (IsActive) Application.Current.Dispatcher.Invoke(() => CancelRecording(false));
        }

        /// <summary>
        /// Stops the session without saving. The synchronous part unhooks from the media
        /// controller, unmutes audio and stops both timers and hot keys; the device cancels, the
        /// IsActive reset and the Cancelled event are queued at Background priority and run after
        /// the optional notice. Exceptions from device cancels are swallowed so Cancelled and
        /// OnRecordingEnded are still raised.
        /// </summary>
        private void CancelRecording(bool showNotification = true)
        {
            MainViewModel.Current.MediaControllerInstance.IsCurrentlyRecording = false;
            MainViewModel.Current.MediaControllerInstance.RecordingStopped -= OnMediaControllerRecordingStopped;
            RecordingDeviceManager.MuteAudio(false, _recordings.AudioDevice);
            _ramTimer.Stop();
            _recordingTimer.Stop();
            UnregisterHotkeys();

            var title = LocalizationManager.GetValue("S_Cancel") + LocalizationManager.GetValue("S_SpaceText") + LocalizationManager.GetValue("S_Recoding");
            if (showNotification)
            {
                OnNotify(new UserInteractionEventArg
                {
                    TypeOfModelessNotification = UserInteractionEventArg.ModelessNotificationType.Warning,
                    Title = title,
                    Message = LocalizationManager.GetValue("S_CancelRecording"),
                    AutoCloseTimeoutSecs = 10
                });
            }

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                IsActive = false;
                _deviceDetectionHelper.UnRegisterDevices();
                try
                {
                    foreach (var rec in _recordings.Recordings)
                    {
                        rec.CancelRecording();
                    }
                }
                catch (Exception)
                {
                }
                OnCancel();
                // Tells the media controller the recording is over, after Cancelled handlers have
                // run.
                MainViewModel.Current.MediaControllerInstance.OnRecordingEnded();
            }));

            // Runs synchronously, before the queued cancel steps.
            if (Window != null) Window.Topmost = false;
            else Application.Current.MainWindow.Topmost = false;
        }

        /// <summary>
        /// Restarts the tick timer before resuming devices; a device that throws cancels the whole
        /// session with a notice.
        /// </summary>
        private void ResumeRecording()
        {
            IsPaused = false;
            if (CanPause)
            {
                _recordingTimer.Start();
                IsPaused = false;
                try
                {
                    foreach (var rec in _recordings.Recordings)
                    {
                        rec.ResumeRecording();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError("RecordingControllerViewModel : Exception during Resume", ex);
                    OnNotify(new UserInteractionEventArg
                    {
                        TypeOfModelessNotification = UserInteractionEventArg.ModelessNotificationType.Error,
                        Title = LocalizationManager.GetValue("Controller_ErrorResumeRecording"),
                        Message = LocalizationManager.GetValue("Controller_ErrorResumeRecording"),
                        AutoCloseTimeoutSecs = 10
                    });
                    CancelRecording(true);
                }
            }
        }

        /// <summary>
        /// Stops the tick timer first so paused time is not counted, then pauses each device; any
        /// exception cancels the session with a notice.
        /// </summary>
        private void PauseRecording()
        {
            IsPaused = true;
            if (CanPause)
            {

                _recordingTimer.Stop();
                AppComposer.Resolve<ILogger>().Log($"PauseRecording");
                try
                {
                    foreach (var rec in _recordings.Recordings)
                    {
                        AppComposer.Resolve<ILogger>().Log($"PauseRecording : {rec.GetType()}");
                        rec.PauseRecording();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError("RecordingControllerViewModel : Exception during Pause", ex);
                    OnNotify(new UserInteractionEventArg
                    {
                        TypeOfModelessNotification = UserInteractionEventArg.ModelessNotificationType.Error,
                        Title = LocalizationManager.GetValue("Controller_ErrorPauseRecording"),
                        Message = LocalizationManager.GetValue("Controller_ErrorPauseRecording"),
                        AutoCloseTimeoutSecs = 10
                    });
                    CancelRecording(true);

                }
            }
        }

        /// <summary>
        /// Builds a two-action modal interaction: action 0 (OK) cancels the recording and action 1
        /// (Cancel) resumes it. With no ConfirmCancel listener the recording is cancelled straight
        /// away.
        /// </summary>
        private void ShowCancelConfirmation()
        {
            if (ConfirmCancel == null)
            {
                //Confirmation not accounted for
                CancelRecording(true);
            }
            var title = LocalizationManager.GetValue("S_AreYouSureYouWantToCancelMediaRecording");
            // The loop gives each action slot its index as Id, matching the cases in
            // ActionDoneCallback.
            var interaction = new UserInteractionEventArg(2);
            for (int i = 0; i < interaction.Actions.Length; i++)
            {
                interaction.Actions[i] = new UserInteractionAction { Id = i };
            }
            interaction.Actions[0].ActionText = LocalizationManager.GetValue("S_OK");
            interaction.Actions[1].ActionText = LocalizationManager.GetValue("S_Cancel");
            interaction.Message = title;
            interaction.UserInteractionType = UserInteractionEventArg.InteractionType.ModalControl;
            interaction.ActionDoneCallback = (actionId) =>
            {
                //Controls invisible => user interaction timeout
                if (!IsActive) return;

                // Any other id leaves the session paused.
                switch (actionId)
                {
                    case 0:
                        CancelRecording(true);
                        break;
                    case 1:
                        ResumeRecording();
                        break;

                    default:
                        break;
                }
            };
            OnConfirmCancel(interaction);
        }

        /// <summary>
        /// Ends the session by saving. It returns at once unless IsActive and clears it before
        /// anything else, so only the first of the save paths (command, limit, low memory, device
        /// loss) does the work. Teardown mirrors CancelRecording, then every device saves; if any
        /// step throws, the session is cancelled with an error notice instead.
        /// </summary>
        private void SaveRecordings()
        {
            _logger.Log("RecordingControllerViewModel: SaveRecordings");

            if (!IsActive)
            {
                _logger.Log("RecordingControllerViewModel: Not Active - Skipping Saving Recordings");
                return;
            }

            _logger.Log("RecordingControllerViewModel: Active - Saving Recordings");

            IsActive = false;
            _deviceDetectionHelper.UnRegisterDevices();
            MainViewModel.Current.MediaControllerInstance.IsCurrentlyRecording = false;
            MainViewModel.Current.MediaControllerInstance.RecordingStopped -= OnMediaControllerRecordingStopped;
            UnregisterHotkeys();
            _recordingTimer.Stop();
            _ramTimer.Stop();
            try
            {
                // Copied to an array so the mix thread below works on a fixed list.
                var recs = _recordings.Recordings.ToArray();
                foreach (var rec in recs)
                {
                    rec.SaveRecording();
                }
                RecordingDeviceManager.MuteAudio(false, _recordings.AudioDevice);

                _logger.Log("RecordingControllerViewModel: Saved Recordings");

                //If system audio is recorded
                if (recs[0].RecordSystemAudio)
                {

                    // Only the first device's RecordSystemAudio flag decides whether mixing runs.
                    IsMixingAudio = true;

                    //Show notification
                    OnNotify(new UserInteractionEventArg
                    {
                        TypeOfModelessNotification = UserInteractionEventArg.ModelessNotificationType.Information,
                        Title = "",
                        Message = "",
                        AutoCloseTimeoutSecs = 1
                    });

                    // Mixing runs on a separate STA thread off the UI thread; each
                    // non-presentation device mixes in turn, and Saved is raised on the dispatcher
                    // only after all have finished.
                    var mixThread = new Thread(new ThreadStart(() =>
                    {

                        for (int i = 0; i < recs.Length; i++)
                        {
                            if (!(recs[i] is PresentationRecordingDevice))
                            {
                                // Progress p of device i is scaled into one overall percentage,
                                // i*100/n plus p/n in integer arithmetic; with 2 devices, p = 50
                                // on the second device (i = 1) gives 50 + 25 = 75.
                                recs[i].MixAudio(p => Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                                new Action(() => { AudioMixProgress = ((i * 100 / recs.Length) + (p / recs.Length)); })));
                            }

                        }

                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() => 
                        {

                            OnSave();
                            if (Window != null) Window.Topmost = false;
                            else Application.Current.MainWindow.Topmost = false;
                        }));


                    }));
                    mixThread.SetApartmentState(ApartmentState.STA);
                    mixThread.Start();
                }
                else
                {
                    // No system audio: Saved is raised straight away on the current thread.
                    OnSave();
                    if (Window != null) Window.Topmost = false;
                    else Application.Current.MainWindow.Topmost = false;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("RecordingControllerViewModel : Exception during Pause", ex);
                OnNotify(new UserInteractionEventArg
                {
                    TypeOfModelessNotification = UserInteractionEventArg.ModelessNotificationType.Error,
                    Title = LocalizationManager.GetValue("Controller_ErrorSaveRecording"),
                    Message = LocalizationManager.GetValue("Controller_ErrorSaveRecording"),
                    AutoCloseTimeoutSecs = 10
                });
                // Any save failure falls back to cancelling, which queues Cancelled instead of
                // Saved.
                CancelRecording(true);
            }
        }

        /// <summary>
        /// Registers Alt+P when CanPause and Alt+D when CanDraw, as those flags stand at
        /// StartRecording.
        /// </summary>
        private void RegisterHotkeys()
        {
            if (CanPause)
            {
                _pausePlayHotKey = new HotKey(Key.P, KeyModifier.Alt);
                // Alt+P toggles on IsPaused: resuming minimizes the window and pausing restores it
                // to normal when AutoMinimize is set.
                _pausePlayHotKey.Triggered += (object sender, EventArgs args) =>
                {
                    if (IsPaused)
                    {
                        ResumeRecording();
                        if (AutoMinimize)
                        {
                            if (Window != null) Window.WindowState = WindowState.Minimized;
                            else Application.Current.MainWindow.WindowState = WindowState.Minimized;
                        }
                    }
                    else
                    {
                        PauseRecording();
                        if (AutoMinimize)
                        {
                            if (Window != null) Window.WindowState = WindowState.Normal;
                            else Application.Current.MainWindow.WindowState = WindowState.Normal;
                        }
                    }
                };
                HotKey.Register(_pausePlayHotKey);
            }
            if (CanDraw)
            {
                _drawHotKey = new HotKey(Key.D, KeyModifier.Alt);
                _drawHotKey.Triggered += (object sender, EventArgs args) =>
                {
                    // CanDraw is read again at press time, since it can change after registration.
                    if (CanDraw)
                    {
                        OnOpenDraw();
                    }
                };
                HotKey.Register(_drawHotKey);
            }
        }

        /// <summary>
        /// Unregisters by id whichever hot keys have been created.
        /// </summary>
        private void UnregisterHotkeys()
        {
            if (_pausePlayHotKey != null)
            {
                HotKey.Unregister(_pausePlayHotKey.Id);
            }

            if (_drawHotKey != null)
            {
                HotKey.Unregister(_drawHotKey.Id);
            }
        }

        /// <summary>
        /// Returns the test run after a device removal: true means a device this session depends on
        /// is gone. Chat recordings are left out of the count; exactly one remaining recording
        /// selects a webcam, audio or screen check by media type, and zero or several use the
        /// multi-webcam check.
        /// </summary>
        private Func<nint, string, bool> GetDeviceCheckDelegate(RecordingSession session)
        {
            var recs = session.Recordings.Where(x => x.MediaType != MediaType.Chat).ToArray();
            if (recs.Length == 1)
            {
                if (recs.Any(x => x.MediaType == MediaType.Webcam))
                {
                    _logger.Log($"RecordingControllerViewModel:DeviceCheck - Single webcam recording");

                    // Captured for the log message only.
                    var webcamIndex = recs[0].Device;

                    return (nint devArgs, string devicename) =>
                    {
                        _logger.Log($"RecordingControllerViewModel:DeviceLost - Checking webcam index = {webcamIndex} for video device loss...");

                        var webcam = recs[0] as WebcamRecordingDevice;
                        // Compares the removed interface name with the webcam's DBCCName ignoring
                        // case; when they differ, the webcam's audio device is checked instead.
                        var result = string.Equals(webcam.DBCCName, devicename, StringComparison.InvariantCultureIgnoreCase);

                        if (!result)
                        {
                            _logger.Log($"RecordingControllerViewModel:DeviceLost - Video device not lost. Checking for audio device loss...");

                            result = webcam.IsAudioDeviceLost();
                        }
                        
                        return result;
                    };
                }

                // Reached only when the single recording is not a webcam.
                if (recs.Any(x => x.MediaType == MediaType.Audio))
                {
                    _logger.Log($"RecordingControllerViewModel:DeviceCheck - Single audio recording");

                    return (nint devArgs, string devicename) =>
                    {
                        _logger.Log($"RecordingControllerViewModel:DeviceLost - Checking for audio device loss...");

                        bool result = false;
                        // Single audio recording: the native call reports loss through its ref
                        // argument; the interface pointer and name are not used.
                        PrineraAVSPInvoke.CL_VoiceCheckDeviceLost(ref result);
                        return result;
                    };
                }

                // Any other single recording type falls through to the screen check.
                _logger.Log($"RecordingControllerViewModel:DeviceCheck - Single screen recording");

                return (nint devArgs, string devicename) =>
                {
                    _logger.Log($"RecordingControllerViewModel:DeviceLost - Checking for video device loss...");

                    bool result = false;
                    // The native video check receives the copied interface record; the audio check
                    // runs only when it reports no loss.
                    PrineraAVSPInvoke.CL_ScreenCheckVideoDeviceLost(devArgs, ref result);
                    if (!result)
                    {
                        _logger.Log($"RecordingControllerViewModel:DeviceLost - Checking for audio device loss...");
                        PrineraAVSPInvoke.CL_ScreenCheckAudioDeviceLost(ref result);
                    }
                    return result;
                };
            }
            _logger.Log($"RecordingControllerViewModel:DeviceCheck - Multi Video Recording");

            // Multi-device case, which also covers a session with no non-chat recordings.
            var webcams = recs.Where(x => x.MediaType == MediaType.Webcam).Select(x => x as WebcamRecordingDevice).ToArray();

            return (nint devArgs, string devicename) =>
            {
                // Any webcam whose DBCCName matches the removed name, ignoring case, counts as
                // lost.
                bool result = webcams.Any(x =>
                 {
                     _logger.Log($"RecordingControllerViewModel:DeviceLost - Checking webcam index = {x.Device} for video device loss...");
                     var name = x.DBCCName;
                     return string.Equals(name, devicename, StringComparison.InvariantCultureIgnoreCase);
                 });

                if (result)
                {
                    _logger.Log($"RecordingControllerViewModel:DeviceLost - Video device loss confirmed");
                    return true;
                }

                _logger.Log($"RecordingControllerViewModel:DeviceLost - Checking for audio device loss...");

                // Otherwise only the first webcam's audio device is checked; with no webcams the
                // result is false.
                return webcams.FirstOrDefault()?.IsAudioDeviceLost() ?? false;
            };
        }
        #endregion
    }
}
