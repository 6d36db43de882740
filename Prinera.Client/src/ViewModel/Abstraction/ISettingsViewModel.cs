/*
 * Settings view contract: microphones, webcam preview model and native preview handle, recording
 * options and media location, Save and Browse commands, and methods to load, refresh, clean up and
 * run the preview.
 */
using Prinera.Client.ViewModel.MultiVideo;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface ISettingsViewModel
    {
        ObservableCollection<System.Collections.Generic.KeyValuePair<int, string>> Microphones { get; set; }
        MultiWebcamPreviewViewModel Preview { get; set; }
        /// <summary>
        /// ShowBaselineMode is read-only, while BaselineMode is settable.
        /// </summary>
        bool ShowBaselineMode { get; }
        bool HQScreenRecording { get; set; }
        bool DeleteMediaAfterUpload { get; set; }
        bool BaselineMode { get; set; }
        string MediaLocation { get; set; }
        bool IsVisible { get; set; }
        IntPtr PreviewHandle { get; set; }
        void LoadFromSettings();
        void StartPreview();
        void StopPreview();
        ICommand Save { get; }
        ICommand Browse { get; }
        void Refresh();
        void Cleanup();
    }
}
