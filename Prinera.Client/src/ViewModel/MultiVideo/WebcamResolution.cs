/*
 * A bindable description of one webcam capture mode: size, frame rate, colour format, stream and
 * index, each raising change notification. WebcamOption copies the modes reported by
 * RecordingDeviceManager into these objects and adds two of its own for the SD and HD choices.
 */
namespace Prinera.Client.ViewModel.MultiVideo
{
    using Prinera.Client.ViewModel.Base;

    public class WebcamResolution : ViewModelBase
    {
        private int _width;
        private int _height;
        private float _fps;
        private string _name;
        private int _index;
        private string _colorFmt;
        private int _stream;

        /// <summary>
        /// Indexes -2 and -1 mark WebcamOption's SD and HD entries, and other values come from the
        /// device enumeration. StartPreview passes this value to the native preview start.
        /// </summary>
        public int Index
        {
            get
            {
                return this._index;
            }
            set
            {
                this._index = value;
                this.FirePropertyChangedEvent("Index");
            }
        }

        public int Width
        {
            get
            {
                return this._width;
            }
            set
            {
                this._width = value;
                this.FirePropertyChangedEvent("Width");
            }
        }

        /// <summary>
        /// WebcamOption matches SD and HD modes by Height alone and divides Width by Height to get
        /// the preview aspect ratio.
        /// </summary>
        public int Height
        {
            get
            {
                return this._height;
            }
            set
            {
                this._height = value;
                this.FirePropertyChangedEvent("Height");
            }
        }

        public float Fps
        {
            get
            {
                return this._fps;
            }
            set
            {
                this._fps = value;
                this.FirePropertyChangedEvent("Fps");
            }
        }

        public string ColorFmt
        {
            get
            {
                return this._colorFmt;
            }
            set
            {
                this._colorFmt = value;
                this.FirePropertyChangedEvent("ColorFmt");
            }
        }

        /// <summary>
        /// Passed with Index to the native preview start; the added SD and HD entries always use 0.
        /// </summary>
        public int Stream
        {
            get
            {
                return this._stream;
            }
            set
            {
                this._stream = value;
                this.FirePropertyChangedEvent("Stream");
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
        /// Gives lists that show the object without a template its Name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
