/*
 * Shows a countdown window before recording. The end of the countdown completes the flow item, and
 * cancelling the countdown cancels it. Activate builds a fresh view model on every call.
 * DeActivate stops the countdown and hides the window, and Cleanup stops any existing countdown
 * and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Prinera.Client.ViewModel.MultiVideo;
using Prinera.Client.Views.MultiVideo;
using System.Linq;
using Prinera.Contracts.Metadata;

namespace Prinera.Client.Flows.MultVideo.FlowItems
{
    public class RecordingCountdownItem : IRecordingFlowItem<RecordingContext>
    {
        private readonly Countdown _countdownWindow;
        private CountdownViewModel _countdownContext;

        public RecordingCountdownItem()
        {
            _countdownWindow = new Countdown();
        }

        public RecordingContext RecordingContext { get; set; }

        public void Activate()
        {
            // If any recording in the session is a presentation, drawing and pausing are disabled
            // during the countdown.
            var isPresentation = this.RecordingContext.Session.Recordings.Any(x => x.MediaType == MediaType.Presentation);
            _countdownContext = new CountdownViewModel(5)
            {
                CanDraw      = !isPresentation,
                CanPause     = !isPresentation,
                IsPresentation = isPresentation
            };
            _countdownContext.CountdownComplete  += (sender, args) => OnFlowItemCompleted();
            _countdownContext.CountdownCancelled += (sender, args) => OnFlowItemCancelled();
            _countdownWindow.DataContext         = _countdownContext;
            _countdownContext.StartCountdown();
            // The window is shown through a background-priority dispatcher call after the
            // countdown has started, not inline.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => _countdownWindow.Show()));
        }

        public void DeActivate()
        {
            // Activate must have run first, because the view model is created only there. The
            // window is hidden rather than closed, so it can be shown again.
            _countdownContext.StopCountdown();
            _countdownWindow.Hide();
        }

        public void Cleanup()
        {
            if(_countdownContext != null)
            {
                _countdownContext.StopCountdown();
            }
            _countdownWindow.Close();
        }
        public event EventHandler FlowItemCancelled;

        private void OnFlowItemCompleted()
        {
            FlowItemCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void OnFlowItemCancelled() => FlowItemCancelled?.Invoke(this, EventArgs.Empty);

        public event EventHandler FlowItemCompleted;
    }
}
