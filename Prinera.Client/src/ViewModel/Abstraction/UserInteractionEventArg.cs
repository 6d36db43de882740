using System;

namespace Prinera.Client.ViewModel.Abstraction
{
    /// <summary>
    /// Describes a request for user interaction: title and message, actions, kind, callback and an
    /// auto-close timeout.
    /// </summary>
    public class UserInteractionEventArg : EventArgs
    {
        /// <summary>
        /// Leaves Actions null, so callers must assign it.
        /// </summary>
        public UserInteractionEventArg()
        {
        }

        /// <summary>
        /// Creates actionCount slots, and each stays null until filled.
        /// </summary>
        public UserInteractionEventArg(int actionCount)
        {
            Actions = new UserInteractionAction[actionCount];
        }

        public string DoNotShowAgainId { get; set; }

        public string DestinationView { get; set; }

        public string Title { get; set; }
        public string Message { get; set; }

        public UserInteractionAction[] Actions { get; set; }

        public ActionCompleted ActionDoneCallback { get; set; }

        public InteractionType UserInteractionType { get; set; }

        public ModelessNotificationType TypeOfModelessNotification { get; set; }

        /// <summary>
        /// Defaults to 0 when not set.
        /// </summary>
        public int AutoCloseTimeoutSecs { get; set; }

        public enum InteractionType
        {
            /// <summary>
            /// Modeless dialogs spawned inside the app's main window
            /// Inside overlay popup windows
            /// </summary>
            ModelessInWindowPopup,

            /// <summary>
            /// Control navigation similar to NavigationService interface
            /// </summary>
            ModalControl,

            /// <summary>
            /// For Media Trimming progress display
            /// </summary>
            TrimMediaProgressControl,

            /// <summary>
            /// For Media Trimming options (Full or Temporary)
            /// </summary>
            TrimMediaOptions,

            /// <summary>
            /// For confirmation once uploaded media is deleted
            /// </summary>
            UploadedMediaDeleteOptions
        }

        public enum ModelessNotificationType
        {
            Information,
            Warning,
            Error
        }

        /// <summary>
        /// Called with an action id when an action completes.
        /// </summary>
        public delegate void ActionCompleted(int actionId);
    }
}
