/*
 * Defines the WCF service contract that a controlling process uses to run webcam and screen
 * capture here. It covers starting, pausing, resuming and stopping recordings, starting and
 * stopping webcam previews, polling and setting readiness flags, and showing or hiding the
 * recording window. Webcam operations take a device index, while screen operations take none.
 */
using System;
using System.ServiceModel;
using Prinera.Utilities.PInvoke;

namespace Prinera.RecordingProcess
{
    /// <summary>
    /// Every member below carries OperationContract, so each one can be called over the named-pipe
    /// endpoint that Server opens.
    /// </summary>
    [ServiceContract]
    public interface IRecordingServer
    {
        [OperationContract]
		bool StartWebcamRecording(IntPtr handle, int stream, int resolution, int deviceIndex, int audioDevice, string file, bool baselineMode, bool multiStreamSync, bool recordSystemAudio, string systemAudioFile);
        [OperationContract]
        bool IsWebcamReady(int deviceIndex);
        [OperationContract]
        void SetWebcamReady(int deviceIndex);
        [OperationContract]
        bool StopWebcamRecording(int deviceIndex);
        [OperationContract]
        bool StartWebcamPreview(IntPtr handle, int stream, int resolution, int deviceIndex);
        [OperationContract]
        bool StopWebcamPreview(int deviceIndex);
        [OperationContract]
        void PauseWebcamRecording(int device);
        [OperationContract]
        void ResumeWebcamRecording(int device);
        [OperationContract]
        bool IsWebcamAudioDeviceLost(int device);
        /// <summary>
        /// Returns the pair of flags produced by the device manager unchanged.
        /// </summary>
        [OperationContract]
        Tuple<bool, bool> StartScreenRecording(int monitorIndex, PrineraAVSPInvoke.LPRECT rect, bool highQuality, int webcam, IntPtr webcamHandle, int microphone, string file, bool baselineMode, string audio, int webcamResolution, bool multiStreamSync, bool recordSystemAudio, string systemAudioFile);
        [OperationContract]
        bool IsScreenReady();
        [OperationContract]
        void SetScreenReady();
        [OperationContract]
        bool StopScreenRecording(bool merge, string video, string audio);
        [OperationContract]
        void PauseScreenRecording();
        [OperationContract]
        void ResumeScreenRecording();
        [OperationContract]
        void Show(bool show, string title, int width, int height, int localIndex);
        [OperationContract]
        string GetWebcamSymbolicName(int device);
    }
}
