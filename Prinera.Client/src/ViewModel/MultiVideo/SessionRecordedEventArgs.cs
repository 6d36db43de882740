/*
 * Event data that carries the RecordingSession sent with StartRecording and RecordingComplete.
 */
namespace Prinera.Client.ViewModel.MultiVideo
{
    using System;

    public class SessionRecordedEventArgs : EventArgs
    {
        public SessionRecordedEventArgs(RecordingSession recordings)
        {
            this.Recordings = recordings;
        }

        public RecordingSession Recordings { get; private set; }
    }
}
