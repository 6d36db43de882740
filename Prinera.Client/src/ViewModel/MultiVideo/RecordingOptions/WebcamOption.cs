/*
 * Manages one webcam slot of the recording options. Choosing a Device builds its resolution list,
 * registers the slot's single preview control with the shared MultiWebcamPreviewViewModel and
 * starts a native preview at the first entry. Changing the selected resolution restarts that
 * preview. ValidSelection records whether the last start succeeded, and RecordVideosViewModel uses
 * it to enable recording. The _previewRunning flag stops a start or stop from being issued twice,
 * and busy, unresponsive or failed-stop results are reported through Notify.
 */
namespace Prinera.Client.ViewModel.MultiVideo.RecordingOptions
{
    using System;
    using System.Collections.ObjectModel;
    using global::System.Linq;
    using global::System.Windows;
    using global::System.Windows.Input;
    using global::Prinera.Utilities.General;
    using global::Prinera.Utilities.PInvoke;
    using global::Prinera.Utilities.Localization;
    using Prinera.Client.Commands;
    using Prinera.Client.Utilities;
    using Prinera.Client.ViewModel.Abstraction;
    using Prinera.Client.ViewModel.Base;
    using Prinera.Client.Views.MultiVideo;
    using Prinera.WebcamController;

    public class WebcamOption : ViewModelBase
    {
        private readonly MultiWebcamPreviewViewModel _previewContext;
        /// <summary>
        /// Created once per slot and kept for the slot's whole life. This same instance is added to
        /// and removed from _previewContext, and its CameraHandle is passed to the native preview
        /// start.
        /// </summary>
        private readonly WebcamWrapper _previewControl;
        private Device _webcam;
        private bool _previewRunning;
        private ObservableCollection<Device> _cameras;
        private WebcamResolution _selectedResolution;
        private ObservableCollection<WebcamResolution> _resolutions;
        private ObservableCollection<WebcamResolution> _advancedResolutions;
        private bool _validSelection;
        private bool _showAdvancedResolutions;
        private ICommand _cmdSetBasicResolution;
        private bool _defaultHighQuality;
        
        public WebcamOption(MultiWebcamPreviewViewModel previewContext)
        {
            this.ShowCaption = true;
            this.AutoAdjustAspect = true;
            this._previewContext = previewContext;
            this._previewControl = new WebcamWrapper { Caption = string.Empty };
            // Selecting through SelectedResolution also restarts the preview for the chosen entry.
            // With no list loaded nothing happens, and if no entry matches, the selection becomes
            // null.
            this.CmdSetBasicResolution = new DelegateCommand(() =>
            {
                if (this.Resolutions != null)
                {
                    //Int32 marker for -2 = SD, -1 = HD.
                    var index = this.DefaultHighQuality ? -1 : -2;
                    this.SelectedResolution = this.Resolutions.FirstOrDefault(y => y.Index == index);
                }
            });
        }

        public event EventHandler<UserInteractionEventArg> Notify;

        public Device Webcam
        {
            get
            {
                return this._webcam;
            }

            set
            {
                // The old camera's preview must be removed and stopped before _webcam changes,
                // because StopPreview reads Webcam.DeviceIndex to tell the native layer which
                // device to stop.
                if (this._webcam != null && this._webcam.DeviceIndex >= 0)
                {
                    this._previewContext.RemoveCamera(this._previewControl);
                    this.StopPreview();
                }

                // Clearing _webcam before resetting ShowAdvancedResolutions stops that setter from
                // reselecting a resolution, and so restarting a preview, on the old camera.
                this._webcam = null;
                this.DefaultHighQuality = false;
                this.ShowAdvancedResolutions = false;

                this._webcam = value;
                if (this._webcam != null && this._webcam.DeviceIndex >= 0)
                {
                    this._previewControl.Caption = this.ShowCaption ? this._webcam.Name : string.Empty;
                    this._previewContext.AddCamera(this._previewControl);

                    // Copies the enumerated modes into bindable WebcamResolution objects. The uint
                    // cast is reached only with a DeviceIndex of zero or more, because of the
                    // branch condition above.
                    this.Resolutions = new ObservableCollection<WebcamResolution>(RecordingDeviceManager.EnumerateWebcamResolutions((uint)this._webcam.DeviceIndex).Select(x => new WebcamResolution
                        {
                            Index = x.Index,
                            Name = x.Name,
                            Width = x.Width,
                            Height = x.Height,
                            Fps = x.Fps,
                            ColorFmt = x.ColorFmt,
                            Stream = x.Stream
                        }));

                    //Add 480/720 resolutions on top. Fit to these if possible.
                    var sdesque = this.Resolutions.FirstOrDefault(x => 400 <= x.Height && x.Height <= 500);
                    // Each search takes the first reported mode in its height band: 400 to 500 for
                    // SD and 700 to 800 for HD. Example: a camera reporting 640x480, 1280x720 and
                    // 1920x1080 gets an SD entry copying 640x480 and an HD entry copying 1280x720.
                    // The list then reads SD, HD, followed by the three reported modes.
                    var hdesque = this.Resolutions.FirstOrDefault(x => 700 <= x.Height && x.Height <= 800);
                    if (sdesque == null)
                    {
                        // With no mode in the band, a placeholder keeps the list shape. Its 133 by
                        // 100 size gives an aspect ratio of 1.33 when selected; the HD
                        // placeholder's 177 by 100 gives 1.77.
                        this.Resolutions.Insert(0, new WebcamResolution() { Index = -2, Stream = 0, Width = 133, Height = 100, Fps = 0, Name = "* SD 480P"});
                    }
                    else
                    {
                        // Copies the matched mode's size and rate but sets Stream to 0 and Index
                        // to -2; these are the values StartPreview passes to the native call.
                        this.Resolutions.Insert(0, new WebcamResolution() { Index = -2, Stream = 0, Width = sdesque.Width, Height = sdesque.Height, Fps = sdesque.Fps, Name = "* SD 480P | " + sdesque.Name});
                    }
                    if (hdesque == null)
                    {
                        this.Resolutions.Insert(1, new WebcamResolution() { Index = -1, Stream = 0, Width = 177, Height = 100, Fps = 0, Name = "* HD 720P" });
                    }
                    else
                    {
                        this.Resolutions.Insert(1, new WebcamResolution() { Index = -1, Stream = 0, Width = hdesque.Width, Height = hdesque.Height, Fps = hdesque.Fps, Name = "* HD 720P | " + hdesque.Name });
                    }

                    // A separate collection holding the same entries, including the two added
                    // ones, so later inserts into one list do not appear in the other.
                    this.AdvancedResolutions = new ObservableCollection<WebcamResolution>(this.Resolutions);
                    // Choosing the first entry, the SD one, runs the SelectedResolution setter,
                    // which sets the aspect ratio and starts the preview.
                    this.SelectedResolution = this.Resolutions.First();

                    if (this.ValidSelection && !this._previewRunning)
                    {
                        this.ValidSelection = this.StartPreview();
                    }
                }
                else
                {
                    // With no device or a negative index, the list and selection are cleared and
                    // the slot counts as not ready; setting SelectedResolution to null starts
                    // nothing.
                    this.Resolutions = null;
                    this.SelectedResolution = null;
                    this.ValidSelection = false;
                }

                this.FirePropertyChangedEvent("Webcam");
            }
        }

        public bool ShowAdvancedResolutions
        {
            get
            {
                return this._showAdvancedResolutions;
            }

            set
            {
                this._showAdvancedResolutions = value;
                this.FirePropertyChangedEvent("ShowAdvancedResolutions");
                // With advanced resolutions shown, the entry whose Index is 0 is selected;
                // otherwise the SD or HD entry is chosen according to DefaultHighQuality. If
                // nothing matches, SelectedResolution becomes null and no preview restarts.
                if (this.Webcam != null && this.Webcam.DeviceIndex >= 0 && this.Resolutions != null)
                {
                    //Int32 marker for -2 = SD, -1 = HD.
                    var index = 0;
                    if (!this._showAdvancedResolutions)
                    {
                        index = this.DefaultHighQuality ? -1 : -2;
                    }
                    this.SelectedResolution = this.Resolutions.FirstOrDefault(x => x.Index == index);
                }
            }
        }

        public bool ShowCaption
        {
            // Reads and writes go straight to the preview control; without a control the getter
            // returns false and writes are ignored.
            get { return this._previewControl != null && this._previewControl.ShowCaption; }
            set
            {
                if (this._previewControl != null)
                {
                    this._previewControl.ShowCaption = value;
                }
            }
        }

        public bool AutoAdjustAspect { get; set; }

        public ICommand CmdSetBasicResolution
        {
            get { return this._cmdSetBasicResolution; }
            set
            {
                this._cmdSetBasicResolution = value;
                this.FirePropertyChangedEvent("CmdSetBasicResolution");
            }
        }

        public bool DefaultHighQuality
        {
            get
            {
                return this._defaultHighQuality;
            }
            set
            {
                this._defaultHighQuality = value;
                this.FirePropertyChangedEvent("DefaultHighQuality");
            }
        }

        //Basic Resolutions
        public ObservableCollection<WebcamResolution> Resolutions
        {
            get { return this._resolutions; }
            set
            {
                this._resolutions = value;
                this.FirePropertyChangedEvent("Resolutions");
            }
        }

        //Captured Advanced Resolutions
        public ObservableCollection<WebcamResolution> AdvancedResolutions
        {
            get { return this._advancedResolutions; }
            set
            {
                this._advancedResolutions = value;
                this.FirePropertyChangedEvent("AdvancedResolutions");
            }
        }
        //Selected Resolution
        public WebcamResolution SelectedResolution
        {
            get
            {
                return this._selectedResolution;
            }

            set
            {
                this._selectedResolution = value;
                this.FirePropertyChangedEvent("SelectedResolution");
                if (this._selectedResolution != null && this.Webcam != null && !(this.Webcam.DeviceIndex < 0))
                {
                    if (this.AutoAdjustAspect)
                    {
                        // Width is cast to float so the division is not integer division: 1280x720
                        // gives about 1.78, not 1.
                        this._previewControl.AspectRatio = this._selectedResolution.Width / (float)this._selectedResolution.Height;
                    }

                    //Restart With New Selection
                    if (this.ValidSelection && this._previewRunning)
                    {
                        // Stopping first matters because StartPreview returns at once while the
                        // flag is set; without the stop, the new Stream and Index would not reach
                        // the device.
                        this.StopPreview();
                    }
                    this.ValidSelection = this.StartPreview();
                }
            }
        }

        /// <summary>
        /// Holds the result of the most recent preview start made through the selection setters, or
        /// false once the webcam is cleared.
        /// </summary>
        public bool ValidSelection
        {
            get
            {
                return this._validSelection;
            }

            set
            {
                this._validSelection = value;
                this.FirePropertyChangedEvent("ValidSelection");
            }
        }

        public ObservableCollection<Device> Cameras
        {
            get
            {
                return this._cameras;
            }

            set
            {
                this._cameras = value;
                this.FirePropertyChangedEvent("Cameras");
            }
        }

        public WebcamWrapper PreviewControl
        {
            get
            {
                return this._previewControl;
            }
        }

        /// <summary>
        /// Requires Webcam to be set, since its DeviceIndex goes to the native call. The flag is
        /// set before the call and reset on failure, so a second call while the preview runs
        /// returns true without touching the device.
        /// </summary>
        public bool StartPreview()
        {
            if (this._previewRunning)
            {
                return true;
            }

            this._previewRunning = true;

            // Without a selected resolution, stream 0 and index 0 are passed. The native return
            // value is read as a ClientExceptionMessageKey.
            ClientExceptionMessageKey errorCode = (ClientExceptionMessageKey)PrineraAVSPInvoke.CL_WebCamStartPreview(this._previewControl.CameraHandle, this.SelectedResolution != null ? this.SelectedResolution.Stream : 0, this.SelectedResolution != null ? this.SelectedResolution.Index : 0, this.Webcam.DeviceIndex);
            if (errorCode != ClientExceptionMessageKey.Success)
            {
                this._previewRunning = false;
                // Only busy or unresponsive cameras produce a notification: an error that closes
                // after 3 seconds, with the camera name inserted into the localized text. Other
                // error codes just return false.
                if (errorCode == ClientExceptionMessageKey.WebCamera_Busy || errorCode == ClientExceptionMessageKey.WebCamera_DoesNotRespond)
                {
                    this.OnNotify(new UserInteractionEventArg(0)
                    {
                        Message = string.Format(LocalizationManager.GetValue("WebcamOption_BusyNotResponding"), this.Webcam.Name),
                        AutoCloseTimeoutSecs = 3,
                        TypeOfModelessNotification = UserInteractionEventArg.ModelessNotificationType.Error
                    });
                }

                return false;
            }

            return true;
        }

        public void StopPreview()
        {
            if (!this._previewRunning)
            {
                return;
            }

            // The flag is cleared before the native call, so a failed stop is reported but the
            // slot still counts as stopped, and a later StartPreview calls the native start again.
            this._previewRunning = false;
            ClientExceptionMessageKey errorCode = (ClientExceptionMessageKey)PrineraAVSPInvoke.CL_WebCamStopPreview(this.Webcam.DeviceIndex);
            if (errorCode != ClientExceptionMessageKey.Success)
            {
                this.OnNotify(new UserInteractionEventArg(0)
                {
                    Message = string.Format(LocalizationManager.GetValue("WebcamOption_CantBeStopped"), this.Webcam.Name),
                    AutoCloseTimeoutSecs = 3,
                    TypeOfModelessNotification = UserInteractionEventArg.ModelessNotificationType.Error
                });
            }
        }

        /// <summary>
        /// Copies Notify to a local before the null check, so a handler removed in between cannot
        /// cause a null invocation.
        /// </summary>
        protected void OnNotify(UserInteractionEventArg e)
        {
            var handler = Notify;
            if (handler != null) handler(this, e);
        }
    }
}
