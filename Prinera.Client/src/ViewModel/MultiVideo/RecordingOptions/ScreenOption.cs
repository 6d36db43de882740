/*
 * Holds the screen-recording choice: the monitor list, the selected monitor and the record and
 * high-quality flags. It also supplies a preview image for the selected monitor, taken from the
 * desktop previews given at construction.
 */
namespace Prinera.Client.ViewModel.MultiVideo.RecordingOptions
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using System.Windows.Controls;
    using System.Windows.Media;

    using Prinera.Client.Utilities;
    using Prinera.Client.ViewModel.Base;
   
    public class ScreenOption : ViewModelBase
    {
        private readonly ImageSource[] _previews;
        private ObservableCollection<Device> _monitors;
        private Device _selectedDevice;
        private bool _recordScreen;
        private bool _highQuality;
        
        public ScreenOption(IEnumerable<ImageSource> previews)
        {
            // ToArray takes a snapshot, so later changes to the source sequence do not affect
            // Preview.
            this._previews = previews.ToArray();
        }

        public ObservableCollection<Device> Monitors
        {
            get
            {
                return this._monitors;
            }

            set
            {
                this._monitors = value;
                this.FirePropertyChangedEvent("Monitors");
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
                // Preview is derived from SelectedDevice, so its change is announced here as well.
                this.FirePropertyChangedEvent("Preview");
            }
        }

        public bool RecordScreen
        {
            get
            {
                return this._recordScreen;
            }

            set
            {
                this._recordScreen = value;
                this.FirePropertyChangedEvent("RecordScreen");
            }
        }

        public bool HighQuality
        {
            get
            {
                return this._highQuality;
            }

            set
            {
                this._highQuality = value;
                this.FirePropertyChangedEvent("HighQuality");
            }
        }

        public ImageSource Preview
        {
            get
            {
                // Uses the selected monitor's DeviceIndex as the array position, so index 1
                // returns the second desktop preview. SelectedDevice must be set and its index
                // must fall within the array, or this getter throws.
                return this._previews[this.SelectedDevice.DeviceIndex];
            }
        }
    }
}
