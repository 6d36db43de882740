/*
 * Recording view contract: pause, draw and cancel commands; flags for countdown, recording, pause
 * and resume state; status and time text; and events requesting the draw window, a cancel
 * notification or a focus reset.
 */
using System;
using System.Windows.Input;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface IMediaRecordingViewModel
    {
        event EventHandler<WindowInitializeEventArgs> OnScreenDrawWindowOpenRequested;
        /// <summary>
        /// The cancel notification carries RecordingCancelEventArgs.
        /// </summary>
        event EventHandler<RecordingCancelEventArgs> OnShowCancelNotification;
        event EventHandler<EventArgs> ResetFocus;
        ICommand PauseMediaRecordingCommand { get; }
        ICommand ScreenDrawCommand { get; }
        ICommand CancelMediaRecordingCommand { get; }
        bool IsCurrentlyRecording { get; set; }
        bool HasRecordingCountdownStarted { get; set; }
        bool HasRecordingCountdownEnded { get; set; }
        bool HasRecordingEnded { get; set; }
        bool RecordingHasbeenPaused { get; set; }
        bool RecordingHasbeenResumed { get; set; }
        bool ShouldShowDrawButton { get; set; }
        string RecordindStatusText { get; set; }
        string RecordingStatusTimeText { get; set; }
    }
}
