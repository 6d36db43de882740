/*
 * Webcam preview controller: takes a native preview handle, starts a timed recording, and signals
 * when recording finishes.
 */
using System;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface IWebcamRecordingPreviewViewController
    {
        void SetPreviewControl( IntPtr handle );
        void StartTimedRecording();    
        event EventHandler OnRecordingFinished;
        float AspectRatio { get; set; }
    }
}
