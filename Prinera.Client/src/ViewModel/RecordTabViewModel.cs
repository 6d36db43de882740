/*
 * Reports which capture devices exist, which partner-specific features and banner apply, and turns
 * record requests into navigation or flows. The constructor probes audio and video devices once,
 * and HasAudioAndVideoDevice combines the two results. RecordMediaCommand passes the chosen
 * MediaType to RecordMedia. RecordMedia checks the devices again at click time, then either
 * navigates through MainViewModel.Current or starts a MultiVideoFlow. That flow's events hide the
 * main window and open editing on completion, or restore the window on cancellation.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Prinera.Client.Commands;
using Prinera.Client.Flows;
using Prinera.Client.Flows.MultVideo;
using Prinera.Client.Model;
using Prinera.Client.Utilities;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.Views;
using Prinera.Contracts;
using Prinera.Contracts.Deployment;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Metadata;
using Prinera.Utilities;
using Prinera.Utilities.Localization;
using Microsoft.Practices.Unity;

namespace Prinera.Client.ViewModel
{
    class RecordTabViewModel : ViewModelBase, IRecordTabViewModel
    {
        private ICommand _recordMediaCommand;

        public RecordTabViewModel()
        {
            try
            {
                HasVideoDevice = RecordingDeviceManager.EnumerateVideoDevicesFiltered().Any();
                HasAudioDevice = RecordingDeviceManager.EnumerateAudioDevices().Any();
            }
            catch (Exception ex)
            {
                // If device enumeration throws, both flags are set to true so the record options
                // stay available. RecordMedia still checks for devices when a recording is
                // actually requested.
                HasAudioDevice = true;
                HasVideoDevice = true;
            }
        }

        public bool HasVideoDevice
        {
            get;
            set;
        }

        public bool HasAudioDevice
        {
            get;
            set;
        }

        /// <summary>
        /// True only when both probes found a device, or when probing threw and both flags were
        /// forced to true.
        /// </summary>
        public bool HasAudioAndVideoDevice
        {
            get
            {
                return HasVideoDevice && HasAudioDevice;
            }
        }
        
        /// <summary>
        /// A new DeploymentSettings is built on each read, so the result follows the current
        /// partner setting rather than a cached value.
        /// </summary>
        public bool HasMultiVideoSupport
        {
            get
            {
                DeploymentSettings settings = new DeploymentSettings();

                switch (settings.Partner)
                {

                    case PartnerNames.Galrotia: return false;

                    // Ixnelix gets multi-video only when the string setting is exactly "1". Any
                    // other value, such as "0", yields false.
                    case PartnerNames.Ixnelix: return AppSettings.Instance.GetValue<string>("IXNELIX_LICENSETYPE") == "1";

                    case PartnerNames.Medial : return false;

                    case PartnerNames.Ensemble: return false;

                    // QuareNia reads the same kind of switch as an int and enables multi-video
                    // only for the value 1.
                    case PartnerNames.QuareNia: return AppSettings.Instance.GetValue<int>("QUARENIA_MULTIVIDEO") == 1;

                    case PartnerNames.Other:
                    case PartnerNames.Arc: return false;
                }

                // Partner values not listed in the switch fall through to here and do get
                // multi-video support.
                return true;
            }
        }

        /// <summary>
        /// Returns a pack URI for the partner's logo image. Partners without a case, such as
        /// Ixnelix or QuareNia, get null.
        /// </summary>
        public string Banner
        {
            get
            {
                DeploymentSettings settings = new DeploymentSettings();
                switch(settings.Partner)
                {
                    case PartnerNames.Ensemble:
                        // PersonalCapture builds use the plain resource assembly, every other application
                        // type uses the lecture-capture one.
                        return (settings.ApplicationType == Contracts.Deployment.AppType.PersonalCapture ? "/Ensemble.Resources;component/Images/logo_48H.png" : "/Ensemble.LectureCapture.Resources;component/Images/logo_48H.png");
                    // Galrotia splits on application type the same way as Ensemble.
                    case PartnerNames.Galrotia:
                        return (settings.ApplicationType == Contracts.Deployment.AppType.PersonalCapture ? "/Galrotia.Resources;component/Images/logo_48H.png" : "/Galrotia.LectureCapture.Resources;component/Images/logo_48H.png");
                    case PartnerNames.Medial:
                        return "/Medial.Resources;component/Images/logo_48H.png";
                    case PartnerNames.Arc:
                        return "/Arc.Resources;component/Images/logo_48H.png";
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Always transparent, whatever the partner.
        /// </summary>
        public Brush BannerBackground
        {
            get
            {
                return Brushes.Transparent;
            }
        }

        public ICommand RecordMediaCommand
        {
            get
            {
                // The command is created on first read and cached, so every binding shares one
                // instance.
                if (_recordMediaCommand == null)
                    _recordMediaCommand = new DelegateCommand<MediaType>(RecordMedia, CanRecordMedia);

                return _recordMediaCommand;
            }
        }

        /// <summary>
        /// Always true, so the command is never disabled on its own. Missing devices are reported
        /// inside RecordMedia instead.
        /// </summary>
        private bool CanRecordMedia(MediaType mediaType)
        {
            return true;
        }

        private void RecordMedia(MediaType mediaType)
        { 
            // Concatenation uses the enum name, so an audio request logs "RecordMediaAudio".
            AppComposer.Resolve<ILogger>().Log("RecordMedia" + mediaType);
            // These two are cleared before any branch runs, including the branches that go on to
            // show an error notification.
            MainViewModel.Current.IsModelessNotificationShown = false;
            MainViewModel.Current.ShouldShowSignoutButton = false;
            switch (mediaType)
            {
                case MediaType.Audio:
                    {
                        // Devices are enumerated again here rather than reading HasAudioDevice, so
                        // a device removed after construction is caught.
                        var devices = RecordingDeviceManager.EnumerateAudioDevices();
                        if (!devices.Any())
                        {
                            var message = LocalizationManager.GetValue("NoAudioDeviceFound");
                            // The same localized text is passed as both message arguments of the
                            // error notification.
                            MainViewModel.Current.ShowModelessNotification(Abstraction.UserInteractionEventArg.ModelessNotificationType.Error, message, message, 0, null);
                        }
                        else
                        {
                            MainViewModel.Current.NavigateToView((int)ViewNavigationId.AudioRecordingView, null);
                        }
                        break;
                    }
                case MediaType.Screen:
                    {
                        // Screen-only capture needs no device check and opens the options view
                        // with webcam recording switched off.
                        MainViewModel.Current.NavigateToView((int)ViewNavigationId.ScreenCaptureOptionsView, new ParameterOverrides { { "options", new RecordScreenOptions { RecordWebcam = false } } });
                        break;
                    }
                case MediaType.ScreenWebcam:
                    {
                        var webCams = RecordingDeviceManager.EnumerateVideoDevicesFiltered();
                        if (!webCams.Any())
                        {
                            var message = LocalizationManager.GetValue("NoVideoDeviceFound");
                            MainViewModel.Current.ShowModelessNotification(Abstraction.UserInteractionEventArg.ModelessNotificationType.Error, message, message, 0, null);
                        }
                        else
                        {
                            // The webcam index is resolved from the string stored under the
                            // MV_CAM_1 setting.
                            MainViewModel.Current.NavigateToView((int)ViewNavigationId.ScreenCaptureOptionsView, new ParameterOverrides { { "options", new RecordScreenOptions { RecordWebcam = true, Webcam = RecordingDeviceManager.GetWebcamIndex(AppSettings.Instance.GetValue<string>("MV_CAM_1")) } } });
                        }
                        break;
                    }
                case MediaType.Webcam:
                    {
                        var webCams = RecordingDeviceManager.EnumerateVideoDevicesFiltered();
                        if (!webCams.Any())
                        {
                            var message = LocalizationManager.GetValue("NoVideoDeviceFound");
                            MainViewModel.Current.ShowModelessNotification(Abstraction.UserInteractionEventArg.ModelessNotificationType.Error, message, message, 0, null);
                        }
                        else
                        {
                            // Webcam-only recording goes to its own view with no options, after
                            // the same video device check as screen with webcam.
                            MainViewModel.Current.NavigateToView((int)ViewNavigationId.WebcamRecordingView, null);
                        }
                        // Webcam-only recording ends here, with the same localized error as screen
                        // with webcam when no video device is found.
                        break;
                    }
                case MediaType.MultiVideo:
                    {
                        // This case checks neither devices nor HasMultiVideoSupport before
                        // starting the flow.
                        var flow = new MultiVideoFlow();
                        // Both handlers are attached before BeginFlow, so completion or
                        // cancellation raised during BeginFlow is still handled.
                        flow.FlowCompleted += (sender, args) =>
                           {
                               // On completion the main window is hidden, and an edit flow is
                               // built from the metadata of the flow's recording context.
                               Application.Current.MainWindow.Hide();

                               var editFlow = EditFlowItem.CreateFlow(flow.RecordingContext.Metadata);
                               editFlow.Activate();
                           };

                        flow.FlowCancelled += (sender, args) =>
                            {
                                // On cancellation the window is shown again, restored from any
                                // minimized or maximized state, and sent back to the launch view.
                                Application.Current.MainWindow.Show();
                                Application.Current.MainWindow.WindowState = WindowState.Normal;
                                MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView, null);
                            };

                        flow.BeginFlow();
                    }
                    break;
                default:
                    // Any MediaType value without a case above throws.
                    throw new ArgumentOutOfRangeException("mediaType");
            }
        }
    }
}
