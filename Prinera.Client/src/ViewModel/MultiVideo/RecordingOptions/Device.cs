/*
 * A bindable entry that pairs a DeviceIndex with a display Name, used for audio devices, monitors
 * and webcams.
 */
namespace Prinera.Client.ViewModel.MultiVideo.RecordingOptions
{
    using Prinera.Client.ViewModel.Base;

    public class Device : ViewModelBase
    {
        private int _deviceIndex;
        private string _name;

        /// <summary>
        /// Negative values are treated as "no device chosen" by WebcamOption and
        /// RecordVideosViewModel, while ScreenOption uses the value as a position in its preview
        /// array.
        /// </summary>
        public int DeviceIndex
        {
            get
            {
                return this._deviceIndex;
            }

            set
            {
                this._deviceIndex = value;
                this.FirePropertyChangedEvent("DeviceIndex");
            }
        }

        public string Name
        {
            get
            {
                return this._name;
            }

            set
            {
                this._name = value;
                this.FirePropertyChangedEvent("Name");
            }
        }

        /// <summary>
        /// Lets a list that shows the object without a template display its Name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
