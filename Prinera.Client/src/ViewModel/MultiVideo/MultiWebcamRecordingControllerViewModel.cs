/*
 * Extends the recording controller for sessions with several webcams. At construction it gathers
 * the preview control of each webcam recording into Previews. It also turns the base class's
 * ConfirmCancel and Notify events into bindable state: a modal popup with choices, and a modeless
 * notification. ForcePresentationCancel lets a caller cancel the presentation recording directly.
 */
using System.Linq;
using System.Windows.Interop;
using Prinera.Client.Utilities;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.MultiVideo.Devices;
using Prinera.Contracts.Metadata;
using Microsoft.Practices.ObjectBuilder2;

namespace Prinera.Client.ViewModel.MultiVideo
{
    public class MultiWebcamRecordingControllerViewModel : RecordingControllerViewModel
    {
        private MultiWebcamPreviewViewModel _previews;
        private ModalMessageViewModel _popup;
        private bool _showPopup;
        private NotificationViewModel _notifications;

        public MultiWebcamRecordingControllerViewModel(RecordingSession session) : base(session)
        {
            Previews = new MultiWebcamPreviewViewModel();
            Notifications = new NotificationViewModel();
            
            // Check the list for any webcam recording dev and set its preview to the previews
            session.Recordings.Where(x => x.MediaType == MediaType.Webcam).ForEach(
                x =>
                    Previews.AddCamera(
                        (x as WebcamRecordingDevice).Preview));


            // Handle Modal Messages
            ConfirmCancel += (sender, arg) =>
            {
                ShowPopup = true;
                Popup = new ModalMessageViewModel(i =>
                {
                    // The popup is hidden before the chosen number goes to ActionDoneCallback, so
                    // the handling of that choice runs with the popup already closed.
                    ShowPopup = false;
                    arg.ActionDoneCallback(i);
                })
                {
                    // Copies arg.Actions into a new collection, so the popup's list is separate
                    // from the event argument's.
                    Actions = new System.Collections.ObjectModel.ObservableCollection<UserInteractionAction>(arg.Actions),
                    Message = arg.Message
                };

            };

            // Handle modeless notifications
            Notify += (sender, arg) =>
                {
                    // The same NotificationViewModel is reused, and each Notify overwrites the
                    // previous message. Timeout, error flag and message are set before
                    // IsNotificationShown, so the view already has them when the notification
                    // appears.
                    Notifications.Timeout = arg.AutoCloseTimeoutSecs;
                    Notifications.IsError =
                        arg.TypeOfModelessNotification == UserInteractionEventArg.ModelessNotificationType.Error;
                    Notifications.Message = arg.Message;
                    Notifications.IsNotificationShown = true;
                };
        }

        public MultiWebcamPreviewViewModel Previews
        {
            get { return _previews; }
            set
            {
                _previews = value;
                FirePropertyChangedEvent("Previews");
            }
        }

        public ModalMessageViewModel Popup
        {
            get { return _popup; }
            set
            {
                _popup = value;
                FirePropertyChangedEvent("Popup");
            }
        }

        public bool ShowPopup
        {
            get { return _showPopup; }
            set
            {
                _showPopup = value;
                FirePropertyChangedEvent("ShowPopup");
            }
        }

        public NotificationViewModel Notifications
        {
            get { return _notifications; }
            set
            {
                _notifications = value;
                FirePropertyChangedEvent("Notifications");
            }
        }

        public void ForcePresentationCancel()
        {
            // First throws InvalidOperationException when no recording has MediaType.Presentation.
            // If there are several, only the first is cancelled.
            _recordings.Recordings.First(x => x.MediaType == MediaType.Presentation).CancelRecording();
        }
    }
}
