// Stand-in for the Windows Media Player ActiveX control (an ActiveX host): keeps the URL, position and play state and reports state changes.
using System.ComponentModel;
using System.Windows.Forms;
using WMPLib;

namespace WMPLib
{
    public enum WMPPlayState
    {
        wmppsStopped = 1,
        wmppsPaused = 2,
        wmppsPlaying = 3,
        wmppsMediaEnded = 8
    }

    public interface IWMPControls
    {
        double currentPosition { get; set; }
        void play();
        void pause();
        void stop();
    }

    public interface IWMPSettings
    {
        bool autoStart { get; set; }
        bool mute { get; set; }
        int volume { get; set; }
    }

    public interface IWMPMedia
    {
        double duration { get; }
    }
}

namespace AxWMPLib
{
    public class _WMPOCXEvents_PlayStateChangeEvent
    {
        public int newState;

        public _WMPOCXEvents_PlayStateChangeEvent(int newState)
        {
            this.newState = newState;
        }
    }

    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);

    public class AxWindowsMediaPlayer : Control, ISupportInitialize, IWMPControls, IWMPSettings, IWMPMedia
    {
        private string _url;

        public AxHost.State OcxState { get; set; }
        public bool Ctlenabled { get; set; } = true;
        public string uiMode { get; set; } = "full";
        public IWMPControls Ctlcontrols => this;
        public IWMPSettings settings => this;
        public IWMPMedia currentMedia => this;
        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;

        public string URL
        {
            get { return _url; }
            set
            {
                _url = value;
                ((IWMPControls)this).currentPosition = 0;
                if (((IWMPSettings)this).autoStart && !string.IsNullOrEmpty(value)) ((IWMPControls)this).play();
            }
        }

        double IWMPControls.currentPosition { get; set; }
        bool IWMPSettings.autoStart { get; set; } = true;
        bool IWMPSettings.mute { get; set; }
        int IWMPSettings.volume { get; set; } = 50;
        /// <summary>
        /// The stub holds no media, so duration is always 0, while the real control reports the
        /// current clip's length in seconds.
        /// </summary>
        double IWMPMedia.duration => 0;

        /// <summary>
        /// play raises Playing at once, and nothing raises MediaEnded, whereas the real control
        /// passes through transition states and raises MediaEnded when a clip finishes.
        /// </summary>
        void IWMPControls.play() => Raise(WMPPlayState.wmppsPlaying);
        void IWMPControls.pause() => Raise(WMPPlayState.wmppsPaused);

        void IWMPControls.stop()
        {
            ((IWMPControls)this).currentPosition = 0;
            Raise(WMPPlayState.wmppsStopped);
        }

        private void Raise(WMPPlayState state)
        {
            if (!string.IsNullOrEmpty(_url)) PlayStateChange?.Invoke(this, new _WMPOCXEvents_PlayStateChangeEvent((int)state));
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
