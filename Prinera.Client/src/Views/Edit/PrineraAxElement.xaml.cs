/*
 * Wraps a hosted Windows Media Player ActiveX control behind play, pause, stop and seek calls, and
 * tracks its state in two fields. LoadMedia sets the player URL. A Background-priority dispatcher
 * callback then marks the media as loaded and raises MediaOpened, and Play, Pause and Seek do
 * nothing until that callback has run. Once the element is Loaded, the control's PlayStateChange
 * events also update the state and raise MediaEnded. Stop and Seek shift their positions by
 * StartOffset, so callers work in times relative to it.
 */
using AxWMPLib;
using Prinera.Contracts.Interfaces;
using Prinera.UI.Core.WinMediaPlayer;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Prinera.Client.Views.Edit
{
    public partial class PrineraAxElement : UserControl
    {
        public enum State
        {
            NoMedia,
            MediaSet,
            MediaLoaded,
            Playing,
            Paused,
            Stopped
        }
        //state is hard to track due to the autostart feature of windows media player control
        private State _playerState = State.NoMedia;
        /// <summary>
        /// Set true by the LoadMedia dispatcher callback and cleared by Close; it gates Play,
        /// Pause, Seek and Close.
        /// </summary>
        private bool _mediaLoaded = false;
        private readonly ILogger _logger;

        /// <summary>
        /// Seconds added to the positions that Stop and Seek send to the player.
        /// </summary>
        public double StartOffset { get; set; }
        public PrineraAxElement()
        {
            this.InitializeComponent();
            _logger = AppComposer.Resolve<ILogger>();
            this.Loaded += PrineraAxElement_Loaded;
        }
        public event EventHandler MediaOpened;
        public event EventHandler MediaEnded;
        public event EventHandler MediaFailed;

        public void LoadMedia(Uri source)
        {
            if (_mediaLoaded)
            {
                Close();
            }
            // Cleared here as well, so Play, Pause and Seek are ignored until the queued callback
            // below has run.
            _mediaLoaded = false;
            _logger.Trace($"PrineraAxElement: Opening file {source.AbsolutePath}");
            WinPlayer.axPlayer.URL = source.ToString();
            _playerState = State.MediaSet;          
            // The loaded flag and MediaOpened come from this queued Background-priority callback,
            // not from a player event, so they happen after this method returns.
            Dispatcher.BeginInvoke(new Action(() => {
                _mediaLoaded = true;
                _playerState = State.MediaLoaded;
                MediaOpened?.Invoke(this, EventArgs.Empty);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        public void Play()
        {
            if (_mediaLoaded)
            {
                _logger.Trace($"PrineraAxElement: Play");
                WinPlayer.axPlayer.Ctlcontrols.play();
                _playerState = State.Playing;
            }
        }

        public void Pause()
        {
            if (_mediaLoaded)
            {
                _logger.Trace($"PrineraAxElement: Pause");
                WinPlayer.axPlayer.Ctlcontrols.pause();
                _playerState = State.Paused;
            }
        }

        public void Stop()
        {
            // MediaSet is accepted so Stop works before the loaded callback has run.
            if (_mediaLoaded || _playerState == State.MediaSet)
            {
                _logger.Trace($"PrineraAxElement: Stop");
                // Pausing and rewinding to StartOffset keeps the media open, unlike the control's
                // stop used in Close; _playerState is not changed here.
                WinPlayer.axPlayer.Ctlcontrols.pause();
                WinPlayer.axPlayer.Ctlcontrols.currentPosition = 0 + StartOffset;
            }
        }

        public void Close()
        {
            if (_mediaLoaded)
            {
                _logger.Trace($"PrineraAxElement: Close");
                WinPlayer.axPlayer.Ctlcontrols.stop();
                WinPlayer.axPlayer.URL = null;
                _playerState = State.NoMedia;
                _mediaLoaded = false;
            }
        }

        public void Seek(double time)
        {
            // Example: with StartOffset 5, Seek(2) targets 7, and Seek(-8) gives -3, which is
            // clamped to 0.
            time += StartOffset;
            if (_mediaLoaded && (_playerState == State.MediaLoaded || _playerState == State.Playing || _playerState == State.Paused))
            {
                _logger.Trace($"PrineraAxElement: Seek");
                if (time < 0) time = 0;
                WinPlayer.axPlayer.Ctlcontrols.currentPosition = time;
                // Play followed at once by pause leaves the player paused at the new position.
                WinPlayer.axPlayer.Ctlcontrols.play();
                WinPlayer.axPlayer.Ctlcontrols.pause();
            }
        }
        private void PrineraAxElement_Loaded(object sender, RoutedEventArgs args)
        {
            // With autoStart off, setting URL in LoadMedia does not start playback by itself.
            WinPlayer.axPlayer.settings.autoStart = false;
            WinPlayer.axPlayer.PlayStateChange += AxPlayer_PlayStateChange;
        }

        private void AxPlayer_PlayStateChange(object mplayer, _WMPOCXEvents_PlayStateChangeEvent e)
        {
            switch (e.newState)
            {
                // Only the ended, playing and paused states are mapped; any other player state
                // leaves _playerState as it was.
                case (int)WMPLib.WMPPlayState.wmppsMediaEnded:
                    _playerState = State.Stopped;
                    MediaEnded?.Invoke(this, EventArgs.Empty);
                    break;
                case (int)WMPLib.WMPPlayState.wmppsPlaying:
                    _playerState = State.Playing;
                    break;
                case (int)WMPLib.WMPPlayState.wmppsPaused:
                    _playerState = State.Paused;
                    break;
                default:
                    break;
            }
        }
    }
}
