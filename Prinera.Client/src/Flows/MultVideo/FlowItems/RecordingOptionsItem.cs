/*
 * Shows the recording options window, built from the context's screenshots and session, and
 * reports back through FlowItemCompleted or FlowItemCancelled. Starting a recording and finishing
 * a recording both complete the item; they differ in what they write into the shared
 * RecordingContext. DeActivate and Cleanup both stop device previews and require Activate to have
 * run first.
 */
using System;
using Prinera.Client.ViewModel.MultiVideo;
using Prinera.Client.Views.MultiVideo;

namespace Prinera.Client.Flows.MultVideo.FlowItems
{
    public class RecordingOptionsItem : IRecordingFlowItem<RecordingContext>
    {
        private readonly RecordAnyVideo                 _optionsWindow;
        private          RecordVideosViewModel _optionsViewModel;

        public RecordingOptionsItem()
        {
            _optionsWindow = new RecordAnyVideo();
        }

        public RecordingContext RecordingContext { get; set; }

        public void Activate()
        {
            _optionsViewModel = new RecordVideosViewModel(RecordingContext.Screenshots, RecordingContext.Session);
            // Starting replaces the context's session with the recordings chosen in the window
            // before completion is raised, so the next flow item reads the new session.
            _optionsViewModel.StartRecording += (sender, args) =>
                                                {
                                                    RecordingContext.Session = args.Recordings;
                                                    OnFlowItemCompleted();
                                                };
            _optionsViewModel.CancelRecording   += (sender, args) => OnFlowItemCancelled();
            // A finished recording also stores its duration and sets IsRecordingComplete; the
            // start path leaves both untouched.
            _optionsViewModel.RecordingComplete += (sender, args) =>
                                                   {
                                                       RecordingContext.Session             = args.Recordings;
                                                       RecordingContext.Session.Duration    = args.Recordings.Duration;
                                                       RecordingContext.IsRecordingComplete = true;
                                                       OnFlowItemCompleted();
                                                   };
            _optionsWindow.DataContext = _optionsViewModel;
            _optionsWindow.Show();
        }

        public void DeActivate()
        {
            // Hiding the window rather than closing it keeps it reusable; Cleanup is the step that
            // closes it.
            _optionsWindow.Hide();
            _optionsViewModel.StopAllPreviews();
        }

        public void Cleanup()
        {
            _optionsViewModel.StopAllPreviews();
            _optionsWindow.Close();
        }

        protected void OnFlowItemCompleted()
        {
            FlowItemCompleted?.Invoke(this, EventArgs.Empty);
        }

        protected void OnFlowItemCancelled() => FlowItemCancelled?.Invoke(this, EventArgs.Empty);

        public event EventHandler FlowItemCompleted;

        public event EventHandler FlowItemCancelled;
    }
}
