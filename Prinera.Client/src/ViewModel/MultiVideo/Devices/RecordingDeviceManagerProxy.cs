/*
 * Implements IRecordingServer inside this process by forwarding each call, with its arguments
 * unchanged, to the static RecordingDeviceManager and returning its result. Screen and webcam
 * devices use it when MultiProcess is off, and a pooled RecordingServer's channel otherwise, so
 * their code is the same either way.
 */
using Prinera.Client.Model;
using static Prinera.Client.Model.RecordingPool;
using Prinera.Client.Utilities;
using System;

namespace Prinera.Client.ViewModel.MultiVideo.Devices
{
    public class RecordingDeviceManagerProxy : IRecordingServer
    {
        public bool StartWebcamRecording(IntPtr handle, int stream, int resolution, int deviceIndex, int audioDevice, string file, bool baselineMode, bool multiStreamSync, bool recordSystemAudio, string stereoMixFile)
        {
            return RecordingDeviceManager.StartWebcamRecording(handle, stream, resolution, deviceIndex, audioDevice, file, baselineMode, multiStreamSync, recordSystemAudio, stereoMixFile);
        }

        /// <summary>
        /// Reached through WebcamRecordingDevice.IsStreamReady.
        /// </summary>
        public bool IsWebcamReady(int deviceIndex)
        {
            return RecordingDeviceManager.IsWebcamReady(deviceIndex);
        }

        /// <summary>
        /// Reached through WebcamRecordingDevice.SetMultiVideoToken.
        /// </summary>
        public void SetWebcamReady(int deviceIndex)
        {
            RecordingDeviceManager.SetWebcamReady(deviceIndex);
        }

        /// <summary>
        /// The recording duration the manager returns is dropped; only the success flag is passed
        /// back.
        /// </summary>
        public bool StopWebcamRecording(int deviceIndex)
        {
            long duration;
            return RecordingDeviceManager.StopWebcamRecording(deviceIndex, out duration);
        }

        public bool StartWebcamPreview(IntPtr handle, int stream, int resolution, int deviceIndex)
        {
            return RecordingDeviceManager.StartWebcamPreview(handle, stream, resolution, deviceIndex);
        }

        public bool StopWebcamPreview(int deviceIndex)
        {
            return RecordingDeviceManager.StopWebcamPreview(deviceIndex);
        }

        public void PauseWebcamRecording(int device)
        {
            RecordingDeviceManager.PauseWebcamRecording(device);
        }

        public void ResumeWebcamRecording(int device)
        {
            RecordingDeviceManager.ResumeWebcamRecording(device);
        }

        public bool IsWebcamAudioDeviceLost(int device)
        {
            return RecordingDeviceManager.IsWebcamAudioDeviceLost(device);
        }

        /// <summary>
        /// ScreenRecordingDevice treats Item1 as whether recording started. In a terminal-server
        /// session, it treats Item2 being false as meaning there is no separate audio file to merge
        /// at save.
        /// </summary>
        public Tuple<bool, bool> StartScreenRecording(int monitorIndex, Prinera.Utilities.PInvoke.PrineraAVSPInvoke.LPRECT rect, bool highQuality, int webcam, IntPtr webcamHandle, int microphone, string file, bool baselineMode, string audio, int webcamResolution, bool multiStreamSync, bool systemAudioDeviceIdx, string stereoMixFile)
        {
            return RecordingDeviceManager.StartScreenRecording(monitorIndex, rect, highQuality, webcam, webcamHandle, microphone, file, baselineMode, audio, webcamResolution, multiStreamSync, systemAudioDeviceIdx, stereoMixFile);
        }

        public bool IsScreenReady()
        {
            return RecordingDeviceManager.IsScreenReady();
        }

        public void SetScreenReady()
        {
            RecordingDeviceManager.SetScreenReady();
        }

        /// <summary>
        /// When merge is true, the video and audio paths name the files to combine.
        /// ScreenRecordingDevice passes false with nulls when there is no separate audio stream.
        /// </summary>
        public bool StopScreenRecording(bool merge, string video, string audio)
        {
            return RecordingDeviceManager.StopScreenRecording(merge, video, audio);
        }

        public void PauseScreenRecording()
        {
            RecordingDeviceManager.PauseScreenRecording();
        }

        public void ResumeScreenRecording()
        {
            RecordingDeviceManager.ResumeScreenRecording();
        }

        /// <summary>
        /// Does nothing in process. WebcamRecordingDevice calls Show only when MultiProcess is set,
        /// and then the channel comes from the pool instead of this class.
        /// </summary>
        public void Show(bool show, string title, int width, int height, int localIndex)
        {
        }

        /// <summary>
        /// WebcamRecordingDevice stores the result in DBCCName after a successful start.
        /// </summary>
        public string GetWebcamSymbolicName(int device)
        {
            return RecordingDeviceManager.GetWebcamSymbolicName(device);
        }
    }
}
