/*
 * Holds the audio choice for a recording: the available audio devices, the selected device and
 * whether audio is recorded, each raising change notification for bindings. RecordVideosViewModel
 * reads RecordAudio and AudioDevices to decide whether Record is enabled for a presentation.
 */
namespace Prinera.Client.ViewModel.MultiVideo.RecordingOptions
{
    using System.Collections.ObjectModel;
    using Prinera.Client.ViewModel.Base;

    public class AudioOption : ViewModelBase
    {
        private ObservableCollection<Device> _audioDevices;
        private Device _selectedDevice;
        private bool _recordAudio;

        public ObservableCollection<Device> AudioDevices
        {
            get
            {
                return this._audioDevices;
            }

            set
            {
                this._audioDevices = value;
                this.FirePropertyChangedEvent("AudioDevices");
            }
        }

        public Device SelectedDevice
        {
            get
            {
                return this._selectedDevice;
            }

            set
            {
                this._selectedDevice = value;
                this.FirePropertyChangedEvent("SelectedDevice");
            }
        }

        /// <summary>
        /// Setting this does not check that a usable device exists; that check happens in the
        /// Record command's enable rule.
        /// </summary>
        public bool RecordAudio
        {
            get
            {
                return this._recordAudio;
            }

            set
            {
                this._recordAudio = value;
                this.FirePropertyChangedEvent("RecordAudio");
            }
        }
    }
}
