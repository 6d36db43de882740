/*
 * Records from one microphone by forwarding each lifecycle hook to the static voice calls on
 * RecordingDeviceManager. It passes the base class's output path and system-audio settings at
 * start. Save and cancel stop the recording the same way; only the base Cancel then deletes the
 * files.
 */
using Prinera.Client.Utilities;
using Prinera.Contracts.Metadata;

namespace Prinera.Client.ViewModel.MultiVideo.Devices
{
    public class AudioDevice : AbstractDevice
    {
        /// <summary>
        /// Index of the audio input, handed to StartVoiceRecording.
        /// </summary>
        readonly int _audioDevice;

        public AudioDevice(int audioDevice, string session)
            : base(session)
        {
            _audioDevice = audioDevice;
            MediaType = MediaType.Audio;
        }

        protected override void OnStartRecording()
        {
            RecordingDeviceManager.StartVoiceRecording(_audioDevice, OutputFile, RecordSystemAudio, SystemAudioSource);
        }

        protected override void OnPauseRecording()
        {
            RecordingDeviceManager.PauseVoiceRecording();
        }

        protected override void OnResumeRecording()
        {
            RecordingDeviceManager.ResumeVoiceRecording();
        }

        protected override void OnCancelRecording()
        {
            RecordingDeviceManager.StopVoiceRecording();
        }

        protected override void OnSaveRecording()
        {
            RecordingDeviceManager.StopVoiceRecording();
        }
    }
}
