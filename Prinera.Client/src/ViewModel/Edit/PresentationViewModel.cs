/*
 * Plays a slide presentation through the IMediaPlayer contract. A PresentationStateMachine maps
 * elapsed seconds to a slide, and each SlideChanged turns its slide path into the bindable Slide
 * image. While playing, a 200 ms DispatcherTimer recomputes elapsed time from the wall clock and
 * seeks the state machine, stopping and posting MediaEnded once the duration is reached. Load must
 * run before Play or Seek, since it creates the state machine.
 */
using Prinera.Client.Model.Presentation;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.Views.Edit;
using Prinera.Contracts.Metadata;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Prinera.Client.ViewModel.Edit
{
    public class PresentationViewModel : ViewModelBase, IMediaPlayer
    {
        private double _elapsed;

        private readonly DispatcherTimer _timer = new DispatcherTimer(DispatcherPriority.Render)
        {
            Interval = TimeSpan.FromMilliseconds(200)
        };

        private PresentationStateMachine _stateMachine;
        private BitmapSource _slide;
        private TimeSpan _duration;
        /// <summary>
        /// Wall-clock moment that corresponds to elapsed zero; ticks derive elapsed as now minus
        /// this, so timer jitter does not accumulate.
        /// </summary>
        private DateTime _startTime;

        public PresentationViewModel()
        {
            _timer.Tick += (sender, args) =>
            {
                // Example: Play at elapsed 10 sets _startTime to now minus 10 s; a tick 3 s later
                // computes 13 and shows that slide.
                _elapsed = (DateTime.Now - _startTime).TotalSeconds;
                _stateMachine.Seek(_elapsed);
                if (_elapsed >= _duration.TotalSeconds)
                {
                    _timer.Stop();
                    // The end check happens only on ticks, so elapsed can pass the duration by up
                    // to one interval before MediaEnded is posted.
                    Application.Current.Dispatcher.BeginInvoke((Action) OnMediaEnded );
                }
            };
        }

        public event EventHandler MediaLoaded;

        protected void OnMediaLoaded()
        {
            var evt = MediaLoaded;
            if (evt != null) evt(this, EventArgs.Empty);
        }

        public event EventHandler MediaEnded;

        protected void OnMediaEnded()
        {
            var evt = MediaEnded;
            if (evt != null) evt(this, EventArgs.Empty);
        }

        public TimeSpan Position
        {
            get { return TimeSpan.FromSeconds( _elapsed ); }
            set { throw new InvalidOperationException("Use seek");}
        }

        public TimeSpan Duration
        {
            get
            {
                return _duration;
            }
            private set
            {
                _duration = value;
                FirePropertyChangedEvent("Duration");
            }
        }

        public BitmapSource Slide
        {
            get { return _slide; }
            set
            {
                _slide = value;
                FirePropertyChangedEvent("Slide");
            }
        }

        public double StartOffset { get; set; }

        public void Load( RecordingSessionMetadata session )
        {
            // First throws InvalidOperationException when the session holds no presentation
            // recording.
            var media = session.Recordings.First(x => x.MediaType == MediaType.Presentation).GetFullFilePath();
            Load( media );
        }

        public void Load(string media)
        {
            _timer.Stop();
            _elapsed = 0;
            if (string.IsNullOrEmpty(media))
            {
                throw new Exception("Only one PPT can be previewed");
            }

            string path = media;
            _stateMachine = new PresentationStateMachine();
            _stateMachine.SlideChanged += (sender, args) => 
            {
                var source = new BitmapImage();
                source.BeginInit();
                source.UriSource = new Uri(_stateMachine.Slide);
                // OnLoad decodes the file during EndInit, so the image no longer depends on the
                // file afterwards.
                source.CacheOption = BitmapCacheOption.OnLoad;
                source.EndInit();
                Slide = source;
            };
            _stateMachine.Load(path);

            Duration = _stateMachine.Duration;

            // Seek(0.0) adds StartOffset, so loading starts at the offset rather than at zero.
            Seek(0.0);
            Application.Current.Dispatcher.BeginInvoke((Action)OnMediaLoaded);
        }

        public void Play()
        {
            // Back-dating _startTime by the current elapsed time resumes from where Pause or Seek
            // left off.
            _startTime = DateTime.Now.AddSeconds(-_elapsed);
            _timer.Start();
        }

        public void Pause()
        {
            _timer.Stop();
        }

        public void Stop()
        {
            _elapsed = 0;
            _timer.Stop();
            Seek(0.0);
        }

        public void Rewind()
        {
            _elapsed = 0;
            _timer.Stop();
            Seek(0.0);
        }

        public void Seek(double time)
        {
            // Example: with StartOffset 5, Seek(10) sets elapsed to 15; Stop and Rewind likewise
            // end at StartOffset, not at 0.
            time += StartOffset;
            _startTime = DateTime.Now.AddSeconds(-time);
            _elapsed = time;
            _stateMachine.Seek(_elapsed);
        }

        public void ReleaseFile()
        {
            // Only the timer stops; the state machine and the current Slide stay as they are.
            _timer.Stop();
        }
    }
}
