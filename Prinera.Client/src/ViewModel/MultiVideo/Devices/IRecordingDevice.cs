/*
 * Contract for one recording source: start, pause, resume, save or cancel, with its media type,
 * device index, ids, output file and options. IsStreamReady reports readiness, and MixAudio takes
 * an Action<int> callback.
 */
using Prinera.Contracts.Metadata;

namespace Prinera.Client.ViewModel.MultiVideo.Devices
{
    public interface IRecordingDevice
    {
        void StartRecording();
        void SaveRecording();
        void PauseRecording();
        void ResumeRecording();
        void CancelRecording();

        MediaType MediaType { get; }

        int Device { get; }
        string RecordingID { get; }
        string SessionID { get; }
        string OutputFile { get; }
        bool HighQuality { get; }
        string DeviceName { get; set; }
        long StartTime { get; set; }
        bool IsStreamReady();
        bool ForceBaseline { get; set; }
        bool IsMultiVideo { get; set; }
        bool RecordSystemAudio { get; set; }

        bool MultiProcess { get; set; }
        void SetMultiVideoToken();
        void MixAudio( System.Action<int> callback );
    }
}
