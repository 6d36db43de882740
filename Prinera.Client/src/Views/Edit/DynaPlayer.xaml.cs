/*
 * Plays the recordings of one session side by side as a single synchronized player, with one media
 * element per audio or video recording plus an optional slide presentation. The constructor builds
 * a control for each recording, puts the first control in the main grid and the rest in a side
 * panel, and gives each recording one bit of an end mask. Load must then be called with the same
 * metadata. It opens each file, picks one element as the controller whose position, duration and
 * sound stand for the whole, and raises MediaLoaded once the media elements have opened or failed.
 * Transport calls go to the presentation and to every element, and MediaEnded fires once every
 * recording has ended.
 */
namespace Prinera.Client.Views.Edit
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;
	using Prinera.Client.ViewModel.Edit;
	using Prinera.Contracts.Interfaces;
	using Prinera.Contracts.Metadata;

	public partial class DynaPlayer : UserControl, IMediaPlayer
	{
		public event EventHandler MediaLoaded;
		public event EventHandler MediaEnded;

		private readonly ILogger _logger;

		#region Ctor and Media Event raisers
		public DynaPlayer(RecordingSessionMetadata metadata)
		{
			_logger = AppComposer.Resolve<ILogger>();
			InitializeComponent();
			if (metadata == null)
				return;

			_hasPresentation = metadata.Recordings.Any(x => x.MediaType == MediaType.Presentation);
			// Each recording gets its own bit: the first gets 1, the second 2, the third 4, and so
			// on.
			int endflagBit = 1;
			foreach (RecordingSessionMedia recording in metadata.Recordings)
			{
				// The bit is copied into a loop-local so that each handler closure keeps its own
				// bit and not the shifting counter.
				int flagBit = endflagBit;

				ManualResetEvent loadEvent = new ManualResetEvent(false);
				if (recording.MediaType == MediaType.Presentation)
				{
					_hasPresentation = true;
					_pptCtx = new PresentationViewModel();
					_pptCtx.MediaLoaded += (sender, args) => loadEvent.Set();
					_pptCtx.MediaEnded +=
						(sender, args) =>
							{
								// The lock keeps the read-modify-write of the shared mask from
								// interleaving with other end handlers.
								lock (_sync)
									_endflag |= flagBit;

								CheckMediaEnded();
							};

					PresentationPresenter plyr = AddPresentationPlayer();
					plyr.DataContext = _pptCtx;
				}
				else
				{
					PrineraMediaElement player = AddMediaPlayer();
					player.MediaOpened +=
						(sender, args) =>
							{
								_logger.Trace("DynaPlayer: Loaded video - " + flagBit);
								loadEvent.Set();
							};
					player.MediaEnded +=
						(sender, args) =>
							{
								lock (_sync)
									_endflag |= flagBit;

								CheckMediaEnded();
							};
					player.MediaFailed +=
						(sender, args) =>
							{
								_logger.Trace("DynaPlayer: Loading video failed - " + flagBit);
								// If the controller fails, control passes to the first other
								// player, which is unmuted so that sound goes on; First throws
								// when there is no other player.
								if (player == _controller)
								{
									_logger.Trace("DynaPlayer: Controller video failed");
									_controller = _players.First(x => x != _controller);
									_controller.IsMuted = false;
								}

								// The event is also set on failure so that the wait in Load can
								// finish instead of blocking on a file that will never open.
								loadEvent.Set();
							};

					// Only the media elements' events join _events, so the background wait in Load
					// watches these and not the presentation's load event.
					_events.Add(loadEvent);

					// An audio recording marks the session as having no video, which SetupLayout
					// uses to give the presentation the full width.
					if (recording.MediaType == MediaType.Audio)
					{
						_noVideo = true;
						player.ScrubbingEnabled = false;
					}
				}

				endflagBit <<= 1;
			}

			// This mask has one bit set per recording: three recordings give (1 << 3) - 1 = 7,
			// which _endflag matches only after all three have ended.
			_endflagTest = (1 << metadata.Recordings.Length) - 1;
			SetupLayout(metadata);
		}
		#endregion

		#region IMediaPlayer
		public void Load(RecordingSessionMetadata metadata)
		{
			_logger.Trace("DynaPlayer: Load");
			// Reset rearms the load events and closes the players, so the wait below blocks until
			// the files opened here report back.
			Reset();
			if (metadata == null)
				return;

			// The wait runs on a pool thread so the UI thread stays free to open the media, and
			// the dispatcher raises MediaLoaded back on the UI thread.
			ThreadPool.QueueUserWorkItem(a =>
											 {
												 _logger.Trace("DynaPlayer: Waiting for media to load");
												 Thread.Sleep(1000);
												 WaitHandle.WaitAll(_events.ToArray());
												 _logger.Trace("DynaPlayer: All media loaded");
												 Application.Current.Dispatcher.Invoke(OnMediaLoaded);
											 });

			// The code below maps recording i to a _players index, so this metadata must list the
			// same recordings in the same order as the constructor's.
			if (metadata.Recordings.Length > 1)
			{
				bool hasPPT = false;
				// Each entry pairs a recording with its duration in seconds and its start time.
				// The presentation is loaded here so that its duration is known, and its start
				// time counts as 0.
				var info =
					metadata.Recordings.Select(
						x =>
							{
								if (x.MediaType == MediaType.Presentation)
								{
									hasPPT = true;
									_pptCtx.Load(metadata);

									return new
												{
													FileId = x.ID,
													x.MediaType,
													FileDuration = _pptCtx.Duration.TotalSeconds,
													StartTime = 0L
												};
								}

								string file = x.GetFullFilePath();
								return new
											{
												FileId = x.ID,
												x.MediaType,
												FileDuration = MediaInfo.GetDuration(file),
												x.StartTime
											};
							}).ToArray();

				// Serves only to type the variable as the anonymous type; it is cleared on the
				// next line. The master is the non-presentation, non-webcam recording with the
				// latest StartTime. If there is none, it is the first webcam recording.
				var masterFile = info[0];
				masterFile = null;
				foreach (var item in info)
				{
					if (item.MediaType == MediaType.Presentation || item.MediaType == MediaType.Webcam)
						continue;

					if (masterFile == null)
						masterFile = item;
					else if (item.StartTime > masterFile.StartTime)
						masterFile = item;
				}

				// First throws if there is no webcam entry either.
				if (masterFile == null)
					masterFile = info.First(x => x.MediaType == MediaType.Webcam);

				for (int i = 0; i < metadata.Recordings.Length; i++)
				{
					var recording = metadata.Recordings[i];
					if (recording.MediaType == MediaType.Presentation)
					{
						// The presentation is shifted by how much longer it runs than the master,
						// or not at all if it is shorter: 130 s of slides against a 120 s master
						// give a StartOffset of 10.
						_pptCtx.StartOffset = _pptCtx.Duration.TotalSeconds < masterFile.FileDuration
												? 0
												: _pptCtx.Duration.TotalSeconds - masterFile.FileDuration;
						continue;
					}

					if (recording.MediaType == MediaType.Webcam)
					{
						// The presentation, first in the list, has no entry in _players, so the
						// player index trails the recording index by one when it is present.
						PrineraMediaElement player = _hasPresentation ? _players[i - 1] : _players[i];
						string f2 = recording.GetFullFilePath();
						player.LoadMedia(new Uri(f2, UriKind.Absolute));

						const int offset = 0;
						player.StartOffset = 0;
						player.Stop();
						player.Position = TimeSpan.FromSeconds(offset);
						// The master's player becomes the controller and is unmuted.
						if (masterFile.FileId == recording.ID)
						{
							_controller = player;
							_controller.IsMuted = false;
						}

						continue;
					}

					PrineraMediaElement que = _hasPresentation ? _players[i - 1] : _players[i];
					string file = recording.GetFullFilePath();
					que.LoadMedia(new Uri(file, UriKind.Absolute));
					double offsetTime = 0;
					que.StartOffset = 0;
					que.Stop();
					que.Position = TimeSpan.FromSeconds(0 + offsetTime);
					if (masterFile.FileId == recording.ID)
					{
						_controller = que;
						_controller.IsMuted = false;
					}
				}
			}
			else
			{
				// A lone recording is taken to be the media element at _players[0], and it becomes
				// the controller.
				RecordingSessionMedia recording = metadata.Recordings[0];
				PrineraMediaElement player = _players[0];
				player.LoadMedia(new Uri(recording.GetFullFilePath(), UriKind.Absolute));
				player.StartOffset = 0;
				player.Stop();
				player.Position = TimeSpan.FromSeconds(0);

				_controller = player;
				_controller.IsMuted = false;
			}

			_logger.Trace("DynaPlayer: Load Complete");
		}

		public void Pause()
		{
			if (_hasPresentation)
			{
				_pptCtx.Pause();
			}

			_players.ForEach(x => x.Pause());
		}

		public void Play()
		{
			if (_hasPresentation)
			{
				_pptCtx.Play();
			}

			_players.ForEach(x => x.Play());
			// Seeking all elements to the controller's position after they start lines them up
			// again.
			Seek(_controller.Position.TotalSeconds);
		}

		public void Stop()
		{
			if (_hasPresentation)
			{
				_pptCtx.Stop();
			}

			_players.ForEach(x => x.Stop());
		}

		public void Rewind()
		{
			if (_hasPresentation)
			{
				_pptCtx.Rewind();
			}

			// Stop also stops the presentation. Clearing _endflag afterwards lets MediaEnded fire
			// on the next run to the end.
			Stop();
			Seek(0);
			_endflag = 0;
		}

		public void Seek(double value)
		{
			if (_hasPresentation)
			{
				_pptCtx.Seek(value);
			}

			// Each element is placed at the shared time plus its own offset: a value of 5 with
			// StartOffset 2 puts it at 7 s. Load sets every offset to 0.
			_players.ForEach(x => x.Position = TimeSpan.FromSeconds(value + x.StartOffset));
		}

		public void ReleaseFile()
		{
			if (_hasPresentation)
			{
				_pptCtx.ReleaseFile();
			}
			_players.ForEach(x => x.Close());
		}

		public TimeSpan Position
		{
			// Position and Duration come from the controller alone, so they need Load to have
			// chosen one first.
			get { return _controller.Position; }
			set { _controller.Position = value; }
		}

		public TimeSpan Duration
		{
			get { return _controller.NaturalDuration.TimeSpan; }
		}
		#endregion

		#region Media Players and Layout
		private PrineraMediaElement AddMediaPlayer()
		{
			var player = new PrineraMediaElement();
			_players.Add(player);
			AddControl(player);

			return player;
		}

		private PresentationPresenter AddPresentationPlayer()
		{
			var plyr = new PresentationPresenter { Margin = new Thickness(1) };
			AddControl(plyr);
			return plyr;
		}

		/// <summary>
		/// The first control added, from the first recording, fills MainGrid; every later control
		/// goes to MiniVideos.
		/// </summary>
		private void AddControl(UIElement control)
		{
			_controls.Add(control);

			switch (_controls.Count)
			{
				case 1:
					MainGrid.Children.Add(control);
					break;

				default:
					MiniVideos.Children.Add(control);
					break;
			}
		}

		private void SetupLayout(RecordingSessionMetadata metadata)
		{
			if (_hasPresentation)
			{
				if (_noVideo)
				{
					FirstColumn.Width = new GridLength(1, GridUnitType.Star);
					SecondColumn.Width = new GridLength(0);
				}
				else
				{
					// One row per side element.
					MiniVideos.Rows = MiniVideos.Children.Count;
					FirstColumn.Width = GridLength.Auto;
					SecondColumn.Width = new GridLength(1, GridUnitType.Star);
				}

				return;
			}

			switch (_controls.Count)
			{
				case 1:
					FirstColumn.Width = new GridLength(1, GridUnitType.Star);
					SecondColumn.Width = new GridLength(0);
					break;

				case 2:
					MiniVideos.Rows = MiniVideos.Children.Count;
					// With two recordings the columns split in proportion to the natural widths:
					// widths of 1280 and 640 give 2/3 and 1/3 star.
					double sum = metadata.Recordings[0].MediaNaturalWidth + metadata.Recordings[1].MediaNaturalWidth;
					SecondColumn.Width = new GridLength((double)metadata.Recordings[1].MediaNaturalWidth / sum, GridUnitType.Star);
					FirstColumn.Width = new GridLength((double)metadata.Recordings[0].MediaNaturalWidth / sum, GridUnitType.Star);
					break;
				default:
					MiniVideos.Rows = MiniVideos.Children.Count;
					FirstColumn.Width = new GridLength(1, GridUnitType.Star);
					SecondColumn.Width = GridLength.Auto;
					break;
			}
		}
		#endregion

		#region  IDispose

		private void CheckMediaEnded()
		{
			// This runs after an end handler has released the lock. Once every recording's bit is
			// set, the whole player stops and reports the end.
			if (_endflag == _endflagTest)
			{
				Stop();
				OnMediaEnded();
			}
		}

		private void Reset()
		{
			_events.ForEach(x => x.Reset());
			_players.ForEach(x => x.Close());
			_endflag = 0;
		}

		/// <summary>
		/// Disposes the load events, closes and drops the players, empties both grids and clears
		/// every per-session field.
		/// </summary>
		private void Cleanup()
		{
			if (_events.Any())
			{
				_events.ForEach(x => x.Dispose());
				_events.Clear();
			}

			if (_controls.Any())
			{
				_controls.Clear();
				MainGrid.Children.Clear();
				MiniVideos.Children.Clear();
			}

			if (_players.Any())
			{
				_players.ForEach(x => x.Close());
				_players.Clear();
			}

			_pptCtx = null;
			_hasPresentation = false;
			_noVideo = false;
			_controller = null;
			_endflag = 0;
		}
		#endregion

		#region Fields

		/// <summary>
		/// Bit mask of the recordings that have ended, compared against _endflagTest.
		/// </summary>
		private int _endflag;

		/// <summary>
		/// Holds the media elements in recording order, without the presentation.
		/// </summary>
		private readonly List<PrineraMediaElement> _players = new List<PrineraMediaElement>();
		private readonly List<ManualResetEvent> _events = new List<ManualResetEvent>();
		private readonly List<UIElement> _controls = new List<UIElement>();
		/// <summary>
		/// The element that reports Position and Duration and is left unmuted.
		/// </summary>
		private PrineraMediaElement _controller;
		private readonly object _sync = new object();
		private bool _hasPresentation;
		private bool _noVideo;
		private PresentationViewModel _pptCtx;
#pragma warning disable

		private int _endflagTest;

		private TextBlock _dbgInfo;
		private System.Windows.Threading.DispatcherTimer _dbgTimer;
#pragma warning restore


		private void OnMediaLoaded()
		{
			if (MediaLoaded != null) MediaLoaded(this, EventArgs.Empty);
		}

		private void OnMediaEnded()
		{
			if (MediaEnded != null) MediaEnded(this, EventArgs.Empty);
		}
		#endregion
	}
}
