/*
 * Drives one embedded player control for playback while editing. The first Load builds a
 * DynaRemotePlayer inside a terminal server session and a DynaPlayer otherwise, stores it both as
 * the bindable Player and as the IMediaPlayer used for commands, and wires its events once. Play,
 * Pause, Seek and MediaPosition do nothing or return 0.0 until the player raises MediaLoaded. That
 * event sets the loaded flag, copies the duration in seconds and re-raises MediaLoaded to
 * listeners of this view model.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.Views.Edit;
using Prinera.Contracts.Metadata;
using Prinera.Utilities.PInvoke;
using Prinera.Contracts.Interfaces;

namespace Prinera.Client.ViewModel.Edit
{
    /// <summary>
    /// This view model reuses the dynamic player
    /// </summary>
    public class MediaPlaybackViewModel : ViewModelBase
    {
        private double _mediaDuration;
        private bool _isPlaying;
        private ContentControl _player;
        private IMediaPlayer _mediaPlayer;
        /// <summary>
        /// Set true only by the player's MediaLoaded handler; Load and ReleaseFiles clear it, so
        /// commands issued between Load and that event are dropped.
        /// </summary>
        private bool _isMediaLoaded;
        private readonly ILogger _logger;

        public MediaPlaybackViewModel()
        {
            _logger = AppComposer.Resolve<ILogger>();
        }

        public double MediaDuration
        {
            get
            {
                return _mediaDuration;
            }
            set
            {
                _mediaDuration = value;
                FirePropertyChangedEvent("MediaDuration");
            }
        }

        /// <summary>
        /// Read-only and raises no change notification, so bound views see a new value only when
        /// they read it again.
        /// </summary>
        public double MediaPosition
        {
            get
            {
                if (_isMediaLoaded)
                {
                    return _mediaPlayer.Position.TotalSeconds;
                }

                return 0.0;
            }
        }

        public bool IsPlaying
        {
            get
            {
                return _isPlaying;
            }
            set
            {
                _isPlaying = value;
                FirePropertyChangedEvent("IsPlaying");
            }
        }

        public ContentControl Player
        {
            get
            {
                return _player;
            }
            set
            {
                _player = value;
                FirePropertyChangedEvent("Player");
            }
        }

        public void Play()
        {
            _logger.Trace("MediaPlaybackViewModel: Play started");
            if (_isMediaLoaded)
            {
                IsPlaying = true;
                _mediaPlayer.Play();
            }
            _logger.Trace("MediaPlaybackViewModel: Play completed");
        }

        public void Pause()
        {
            _logger.Trace("MediaPlaybackViewModel: Pause started");
            if (_isMediaLoaded)
            {
                IsPlaying = false;
                _mediaPlayer.Pause();
            }
            _logger.Trace("MediaPlaybackViewModel: Pause completed");
        }

        public void Seek(double seconds)
        {
            if (_isMediaLoaded)
            {
                _mediaPlayer.Seek(seconds);
            }
        }

        /// <summary>
        /// Needs a prior Load, since _mediaPlayer is assigned only there; the flag is cleared first
        /// so the guarded commands stop reaching the player.
        /// </summary>
        public void ReleaseFiles()
        {
            _isMediaLoaded = false;
            _mediaPlayer.ReleaseFile();
        }

        public void Load(RecordingSessionMetadata metadata)
        {
            _logger.Trace("MediaPlaybackViewModel: Load started");
            _isMediaLoaded = false;

            var info = metadata.CreateCopy();
            // A recording stays when the native MP4 check returns 0; presentations stay whatever
            // the check returns, though the check still runs on them first because it is the left
            // operand of ||.
            info.Recordings = metadata.Recordings.Where(x => PrineraAVSPInvoke.CL_MediaProcessCheckMP4file(x.GetFullFilePath()) == 0 ||
                                                             x.MediaType == MediaType.Presentation)
                                                 .ToArray();

            // The player type is fixed by the first Load; later calls reuse the same control, so
            // the event handlers below are attached only once.
            if (Player == null)
            {
                if (SystemInformation.TerminalServerSession)
                {
                    var player = new DynaRemotePlayer(info);
                    Player = player;
                    _mediaPlayer = player;
                }
                else
                {
                    var player = new DynaPlayer(info);
                    Player = player;
                    _mediaPlayer = player;
                }

                _mediaPlayer.MediaLoaded += (sender, args) =>
                {
                    _logger.Trace("MediaPlaybackViewModel: MediaLoaded recd");
                    _isMediaLoaded = true;
                    MediaDuration = _mediaPlayer.Duration.TotalSeconds;
                    OnMediaLoaded();
                };

                _mediaPlayer.MediaEnded += (sender, args) =>
                {
                    _logger.Trace("MediaPlaybackViewModel: MediaEnded recd");
                    // On end the player is rewound and IsPlaying cleared, so the next Play starts
                    // from the beginning.
                    _mediaPlayer.Rewind();
                    IsPlaying = false;
                };
            }

            _mediaPlayer.Load(info);
            // IsPlaying is cleared after each Load, whether or not a player was just created.
            IsPlaying = false;

            _logger.Trace("MediaPlaybackViewModel: Load completed");
        }

        public event EventHandler MediaLoaded;

        protected void OnMediaLoaded()
        {
            // The delegate is copied to a local so a handler removed between the null check and
            // the call cannot turn it null.
            var evt = MediaLoaded;
            if (evt != null)
                evt(this, System.EventArgs.Empty);
        }
    }
}
