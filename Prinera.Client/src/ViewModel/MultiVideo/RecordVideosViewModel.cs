/*
 * Coordinates the multi-camera recording screen. It creates the shared webcam preview collection
 * and passes it, with the desktop previews and an optional earlier session, to a
 * RecordingOptionsViewModel. It relays that object's Notify events into a NotificationViewModel
 * for display. The Record command asks the options for a RecordingSession and raises
 * StartRecording with it, and Cancel raises CancelRecording. Whether Record is enabled is worked
 * out live from the three camera slots and the presentation, audio and screen choices held by
 * RecordingOptions. Starting and stopping previews is passed on to the options, and stopping also
 * empties the shared webcam preview list.
 */
namespace Prinera.Client.ViewModel.MultiVideo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Prinera.Client.Commands;
    using Prinera.Client.Properties;
    using Prinera.Client.Utilities;
    using Prinera.Client.ViewModel.Abstraction;
    using Prinera.Client.ViewModel.Base;
    using Prinera.Client.ViewModel.MultiVideo.RecordingOptions;
    using Prinera.Client.Views.MultiVideo;
    using Prinera.Utilities;
    using Prinera.Utilities.Localization;
    using Prinera.Utilities.PInvoke;

    /// <summary>
    /// Describes what is to be recorded; the Record command gets one from
    /// RecordingOptions.GetRecordingDevices and sends it out with StartRecording.
    /// </summary>
    public class RecordingSession
    {
        public string Session { get; set; }

        public IEnumerable<Devices.IRecordingDevice> Recordings { get; set; }

        public TimeSpan Duration { get; set; }

        public int AudioDevice { get; set; }

        public bool RecordAudio { get; set; }
    }

    public class RecordVideosViewModel : ViewModelBase
    {
        private RecordingOptionsViewModel _recordingOptions;
        private MultiWebcamPreviewViewModel _multiWebcamPreviews;
        private ICommand _cmdCancelRecording;
        private ICommand _cmdRecord;
        private Mode _recordingMode;
        private CountdownViewModel _countdown;
        private RecordingControllerViewModel _recordingController;
        private ModalMessageViewModel _popup;
        private bool _showPopup;
        private NotificationViewModel _notifications;

        /// <summary>
        /// session may be null and is passed unchanged to RecordingOptionsViewModel. MultiWebcams
        /// is created before RecordingOptions because the options receive it in their constructor.
        /// </summary>
        public RecordVideosViewModel(
            IEnumerable<System.Windows.Media.ImageSource> desktopPreviews,
            RecordingSession session = null)
        {
            this.RecordingMode = Mode.Options;
            this.Notifications = new NotificationViewModel();
            this.MultiWebcams = new MultiWebcamPreviewViewModel();

            this.RecordingOptions = new RecordingOptionsViewModel(MultiWebcams, desktopPreviews, session);
            // Each notification overwrites the previous timeout, error flag and message.
            // IsNotificationShown is set last so the new content is in place when it appears.
            this.RecordingOptions.Notify += (sender, arg) =>
            {
                this.Notifications.Timeout = arg.AutoCloseTimeoutSecs;
                this.Notifications.IsError = (arg.TypeOfModelessNotification ==
                    UserInteractionEventArg.ModelessNotificationType.Error);
                this.Notifications.Message = arg.Message;
                this.Notifications.IsNotificationShown = true;
            };

            // Cancel only raises CancelRecording; this view model changes none of its own state on
            // cancel.
            this.CmdCancelRecording = new DelegateCommand(this.OnCancelRecording);
            this.CmdRecord = new DelegateCommand(
                    () =>
                    {
                        // GetRecordingDevices runs only when the command executes, so the session
                        // reflects the choices in place at the moment of the click.
                        var recordingSession = this.RecordingOptions.GetRecordingDevices();
                        this.OnStartRecording(recordingSession);
                    },
                    () =>
                    {
                        // Check Webcams
                        var noCamera = this.RecordingOptions.Camera1.Webcam.DeviceIndex < 0 &&
                                       this.RecordingOptions.Camera2.Webcam.DeviceIndex < 0 &&
                                       this.RecordingOptions.Camera3.Webcam.DeviceIndex < 0;

                        // A slot counts as chosen when its DeviceIndex is 0 or more.
                        // camerasNotReady is true when any chosen slot has ValidSelection false,
                        // meaning its last preview start failed or never happened. Because &&
                        // binds tighter than ||, the third, unparenthesized clause groups the same
                        // way as the first two.
                        var camerasNotReady = (this.RecordingOptions.Camera1.Webcam.DeviceIndex > -1 && !this.RecordingOptions.Camera1.ValidSelection) ||
                                              (this.RecordingOptions.Camera2.Webcam.DeviceIndex > -1 && !this.RecordingOptions.Camera2.ValidSelection) ||
                                              this.RecordingOptions.Camera3.Webcam.DeviceIndex > -1 && !this.RecordingOptions.Camera3.ValidSelection;

                        // If at least one camera is chosen and any chosen camera is not ready,
                        // Record is disabled whatever the other options are. With no camera at all
                        // this check is skipped and the rules below decide.
                        if (!noCamera && camerasNotReady)
                        {
                            return false;
                        }

                        // With presentation recording on, the presentation must be valid, and
                        // there must also be either audio recording with some device whose
                        // DeviceIndex is not -100, or a chosen camera. Example: with no cameras,
                        // RecordAudio true and devices with indexes -100 and 0, this gives true;
                        // the same setup with RecordAudio false gives false.
                        if (this.RecordingOptions.Presentation.RecordPresentation)
                        {
                            return this.RecordingOptions.Presentation.IsValidPresentation &&
                                   (this.RecordingOptions.Audio.RecordAudio &&
                                    this.RecordingOptions.Audio.AudioDevices.Any(x => x.DeviceIndex != -100)
                                    || !noCamera);
                        }
                        else
                        {
                            // Without a presentation, one chosen camera or screen recording is
                            // enough. With no cameras and RecordScreen false, Record is disabled.
                            return !noCamera || this.RecordingOptions.Screen.RecordScreen;
                        }
                    });
        }

        /// <summary>
        /// The screen states exposed through RecordingMode; the constructor starts in Options.
        /// </summary>
        public enum Mode
        {
            Options,
            Countdown,
            Record
        }

        // Properties
        public Mode RecordingMode
        {
            get
            {
                return this._recordingMode;
            }

            set
            {
                this._recordingMode = value;
                // Each setter raises change notification with its own property name as a string. A
                // renamed property needs its string changed as well, or bindings stop updating.
                this.FirePropertyChangedEvent("RecordingMode");
            }
        }

        public CountdownViewModel Countdown
        {
            get
            {
                return this._countdown;
            }

            set
            {
                this._countdown = value;
                this.FirePropertyChangedEvent("Countdown");
            }
        }

        public RecordingControllerViewModel RecordingController
        {
            get
            {
                return this._recordingController;
            }

            set
            {
                this._recordingController = value;
                this.FirePropertyChangedEvent("RecordingController");
            }
        }

        public NotificationViewModel Notifications
        {
            get
            {
                return this._notifications;
            }

            set
            {
                this._notifications = value;
                this.FirePropertyChangedEvent("Notifications");
            }
        }
        
        public ModalMessageViewModel Popup
        {
            get
            {
                return this._popup;
            }

            set
            {
                this._popup = value;
                this.FirePropertyChangedEvent("Popup");
            }
        }

        public bool ShowPopup
        {
            get
            {
                return this._showPopup;
            }

            set
            {
                this._showPopup = value;
                this.FirePropertyChangedEvent("ShowPopup");
            }
        }
        
        public RecordingOptionsViewModel RecordingOptions
        {
            get
            {
                return this._recordingOptions;
            }

            set
            {
                this._recordingOptions = value;
                this.FirePropertyChangedEvent("RecordingOptions");
            }
        }

        public MultiWebcamPreviewViewModel MultiWebcams
        {
            // The private setter is used only by the constructor, and the same instance is handed
            // to RecordingOptions.
            get { return this._multiWebcamPreviews; }
            private set
            {
                this._multiWebcamPreviews = value;
                this.FirePropertyChangedEvent("MultiWebcams");
            }
        }
        
        // Commands
        public ICommand CmdCancelRecording
        {
            get { return this._cmdCancelRecording; }
            private set
            {
                this._cmdCancelRecording = value;
                this.FirePropertyChangedEvent("CmdCancelRecording");
            }
        }

        public ICommand CmdRecord
        {
            get { return this._cmdRecord; }
            private set
            {
                this._cmdRecord = value;
                this.FirePropertyChangedEvent("CmdRecord");
            }
        }
        
        // Events
        public event EventHandler<SessionRecordedEventArgs> StartRecording;
        /// <summary>
        /// Raised by CmdCancelRecording with EventArgs.Empty.
        /// </summary>
        public event EventHandler CancelRecording;
        public event EventHandler<SessionRecordedEventArgs> RecordingComplete;

        /// <summary>
        /// Stops the option previews and then empties the shared webcam preview collection.
        /// StartAllPreviews only calls the options and does not refill MultiWebcams itself.
        /// </summary>
        public void StopAllPreviews()
        {
            this.RecordingOptions.StopAllPreviews();
            this.MultiWebcams.Clear();
        }

        public void StartAllPreviews()
        {
            this.RecordingOptions.StartAllPreviews();
        }

        private void SwitchToCountdownMode()
        {
            this.RecordingMode = Mode.Countdown;
            this.Countdown = new CountdownViewModel(5);
            this.Countdown.CountdownComplete += (sender, args) => this.SwitchToRecordingMode();
            this.Countdown.CountdownCancelled += (sender, args) => this.RecordingMode = Mode.Options;
            this.Countdown.StartCountdown();
        }

        private void SwitchToRecordingMode()
        {
            this.RecordingOptions.StopAllPreviews();
            this.RecordingMode = Mode.Record;
            this.RecordingController.DisplayStatus = true;
            this.RecordingController.CanCancel = true;
            this.RecordingController.CanPause = true;
            this.RecordingController.StartRecording();
        }

        private void OnStartRecording(RecordingSession session)
        {
            // Checks for subscribers first, so executing the command with no handler attached does
            // nothing.
            if (StartRecording != null)
            {
                this.StartRecording(this, new SessionRecordedEventArgs(session));
            }
        }

        private void OnCancelRecording()
        {
            if (CancelRecording != null)
            {
                this.CancelRecording(this, EventArgs.Empty);
            }
        }

        private void OnRecordingComplete(RecordingSession session)
        {
            if (RecordingComplete != null)
            {
                this.RecordingComplete(this, new SessionRecordedEventArgs(session));
            }
        }
    }
}
