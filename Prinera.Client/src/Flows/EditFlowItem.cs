/*
 * Runs session editing as one step of a flow. Activate builds a fresh view model and edit window
 * and routes the complete and cancel events to EndEdit. Either way, EndEdit keeps any edited
 * metadata, closes the window, restores and navigates the main window, and raises the step's own
 * event last.
 */
using System;
using System.Windows;
using Microsoft.Practices.Unity;
using Prinera.Client.ViewModel;
using Prinera.Client.ViewModel.Edit;
using Prinera.Client.Views;
using Prinera.Client.Views.Edit;
using Prinera.Contracts.Metadata;

namespace Prinera.Client.Flows
{
    /// <summary>
    /// Edits one session in the edit window; when editing ends the main window comes back on the
    /// upload options for the edited session.
    /// </summary>
    public class EditFlowItem : IRecordingFlowItem<RecordingContext>
    {
        private EditWindow _window;
        private EditSessionViewModel _viewModel;

        public static EditFlowItem CreateFlow(RecordingSessionMetadata metadata)
        {
            // For editing outside a recording flow, where the context holds only the session's
            // metadata.
            return new EditFlowItem { RecordingContext = new RecordingContext { Metadata = metadata } };
        }

        public RecordingContext RecordingContext { get; set; }

        public event EventHandler FlowItemCompleted;

        public event EventHandler FlowItemCancelled;

        public void Activate()
        {
            _viewModel = new EditSessionViewModel(RecordingContext.Metadata);
            _viewModel.EditComplete += (sender, args) => EndEdit(FlowItemCompleted);
            _viewModel.EditCancelled += (sender, args) => EndEdit(FlowItemCancelled);
            // The prompts are answered in the main window.
            _viewModel.Notify += (sender, arg) =>
            {
                // The main window is shown before the notification so the prompt appears on a
                // visible window.
                Application.Current.MainWindow.Show();
                MainViewModel.Current.ShowModalNotification(arg);
            };
            _window = new EditWindow { DataContext = _viewModel };
            _window.Show();
        }

        public void DeActivate()
        {
            // Hide keeps the window for later; Cleanup is what closes it.
            _window?.Hide();
        }

        public void Cleanup()
        {
            _window?.Close();
            _window = null;
        }

        private void EndEdit(EventHandler handler)
        {
            // A null EditedMetadata keeps the session's metadata as it was.
            RecordingContext.Metadata = _viewModel.EditedMetadata ?? RecordingContext.Metadata;
            DeActivate();
            Cleanup();
            Application.Current.MainWindow.Show();
            // Restores the main window if it was minimized.
            Application.Current.MainWindow.WindowState = WindowState.Normal;
            MainViewModel.Current.NavigateToView((int)ViewNavigationId.MediaMetadataUploadOptions,
                new ParameterOverrides { { "clientMediaMetadata", RecordingContext.Metadata } });
            // Raised after navigation, so listeners see the context already holding the final
            // metadata.
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
