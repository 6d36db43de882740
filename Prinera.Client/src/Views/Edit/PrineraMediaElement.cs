/*
 * Extends the WPF MediaElement with manual, muted playback and guarded Play, Pause, Stop, Close
 * and Seek methods that hide the base ones. LoadMedia assigns Source and sets MediaSet. Only the
 * MediaOpened event then sets _mediaLoaded and MediaLoaded, so Play and Pause are ignored until
 * the media has actually opened. PlayerState is readable from outside and is changed both by these
 * methods and by the media events. Seek shifts the time by StartOffset and keeps it within the
 * media duration.
 */
using Prinera.Contracts.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Prinera.Client.Views.Edit
{
    public partial class PrineraMediaElement : MediaElement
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
        public PrineraMediaElement()
            : base()
        {
            _logger = AppComposer.Resolve<ILogger>();
            PlayerState = State.NoMedia;
            InitializeComponent();
            // With Manual behaviour, playback follows only the explicit Play, Pause and Stop
            // calls, and scrubbing lets a seek while paused show the new frame.
            LoadedBehavior = MediaState.Manual;
            UnloadedBehavior = MediaState.Manual;
            IsMuted = true;
            ScrubbingEnabled = true;
            Margin = new System.Windows.Thickness(1);
            MediaOpened += (object sender, RoutedEventArgs args) =>
            {
                _logger.Trace($"PrineraMediaElement: Media Opened");
                _mediaLoaded = true;
                PlayerState = State.MediaLoaded;
            };
            MediaEnded += (object sender, RoutedEventArgs args) =>
            {

                _logger.Trace($"PrineraMediaElement: Media Ended");
                PlayerState = State.Stopped;
            };
        }
        public State PlayerState { get; private set; }
        public double StartOffset { get; set; }

        private bool _mediaLoaded;
        private readonly ILogger _logger;
        /// <summary>
        /// File name of the current source, used only to tag Seek trace lines.
        /// </summary>
        private string _id;
        public void LoadMedia(Uri source)
        {
            if (_mediaLoaded)
            {
                Close();
            }
            _logger.Trace($"PrineraMediaElement: Opening file {source.AbsolutePath}");
            _id = System.IO.Path.GetFileName(source.LocalPath);
            this.Source = source;
            PlayerState = State.MediaSet;
        }

        /// <summary>
        /// Declared with new, so a call made through a MediaElement reference runs the base Play
        /// and skips this guard.
        /// </summary>
        public new void Play()
        {
            if (_mediaLoaded)
            {
                _logger.Trace($"PrineraMediaElement: Play");
                PlayerState = State.Playing;
                base.Play();
            }
        }

        public new void Pause()
        {
            if (_mediaLoaded)
            {
                _logger.Trace($"PrineraMediaElement: Pause");
                PlayerState = State.Paused;
                base.Pause();
            }
        }

        public new void Stop()
        {
            // MediaSet is accepted so Stop works before MediaOpened has fired.
            if (_mediaLoaded || PlayerState == State.MediaSet)
            {
                _logger.Trace($"PrineraMediaElement: Stop");
                PlayerState = State.Stopped;
                base.Stop();
            }
        }

        public new void Close()
        {
            if (_mediaLoaded)
            {
                _logger.Trace($"PrineraMediaElement: Close");
                base.Stop();
                base.Close();
                Source = null;
                PlayerState = State.NoMedia;
                _mediaLoaded = false;
            }
        }

        public void Seek(double time)
        {
            time += StartOffset;
            // MediaLoaded is not accepted here, so a freshly opened file must be played or paused
            // before Seek takes effect.
            if (_mediaLoaded && (PlayerState == State.Playing || PlayerState == State.Paused))
            {
                _logger.Trace($"{_id}:: PrineraMediaElement: Seek - {time}");
                if (time < 0) time = 0;
                // Example: with StartOffset 2, Seek(10) on an 8 second clip targets 12 and is
                // capped at 8.
                Position = TimeSpan.FromSeconds(Math.Min(time, NaturalDuration.TimeSpan.TotalSeconds));
            }
        }
    }
}
