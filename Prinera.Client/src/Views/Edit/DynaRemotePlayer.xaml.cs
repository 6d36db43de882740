/*
 * Plays the recordings of one recording session side by side as a single synchronized player. The
 * constructor creates one media element for each audio or video recording and one presentation
 * view for each presentation, puts the first control in MainGrid and the rest in MiniVideos, and
 * sizes the two columns. Load opens each file and picks one controller player whose position,
 * duration and sound drive the others. It then raises MediaLoaded on the UI thread once every
 * media player has opened or failed. Each recording owns one bit of _endflag, and MediaEnded is
 * raised once all bits are set; transport calls go to the presentation and to every player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Prinera.Client.ViewModel.Edit;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Metadata;

#pragma warning disable 67

namespace Prinera.Client.Views.Edit
{
	/// <summary>
	/// Interaction logic for DynaRemotePlayer.xaml
	/// </summary>
	public partial class DynaRemotePlayer : UserControl, IMediaPlayer
	{
		private readonly ILogger _logger;

		/// <summary>
		/// Holds only the media players, in recording order, because presentations are not added
		/// here; a player's index is its recording index minus the number of presentations before
		/// it.
		/// </summary>
		private readonly List<PrineraAxElement> _players = new List<PrineraAxElement>();
		/// <summary>
		/// Holds one load handle per media player, set by MediaOpened or MediaFailed; the
		/// presentation's handle is not stored here.
		/// </summary>
		private readonly List<ManualResetEvent> _events = new List<ManualResetEvent>();
		private readonly List<UIElement> _controls = new List<UIElement>();
		/// <summary>
		/// Guards the bit updates to _endflag made by the end handlers.
		/// </summary>
		private readonly object _sync = new object();

		/// <summary>
		/// Bitmask of recordings that have ended, where bit n belongs to the nth recording in
		/// metadata.Recordings.
		/// </summary>
		private int _endflag;
		private PrineraAxElement _controller;
		private bool _hasPresentation;
		private bool _noVideo;
		private PresentationViewModel _pptCtx;
		/// <summary>
		/// The value _endflag reaches when every recording has ended.
		/// </summary>
		private int _endflagTest;

		public DynaRemotePlayer(RecordingSessionMetadata metadata)
		{
			InitializeComponent();

			_logger = AppComposer.Resolve<ILogger>();

			if (metadata == null) return;

			_hasPresentation =
				metadata.Recordings.Any(x => x.MediaType == MediaType.Presentation);

			//Setup player(s)
			int flagBit = 0x01;

			foreach (var media in metadata.Recordings)
			{
				//Store the flagbit in a local variable so it doesn't change when the delegate fires
				int currentBit = flagBit;
				// Starts unsignalled and is set once this recording has opened or failed.
				var loadEvent = new ManualResetEvent(false);

				if (media.MediaType == MediaType.Presentation)
				{
					_hasPresentation = true;

					_pptCtx = new PresentationViewModel();
					_pptCtx.MediaLoaded += (sender, args) => loadEvent.Set();
					_pptCtx.MediaEnded += (sender, args) =>
					{
						lock (_sync)
						{
							_endflag |= currentBit;
						}
						CheckMediaEnded();
					};
					var presenter = AddPresentationPlayer();
					presenter.DataContext = _pptCtx;
				}
				else
				{
					var player = AddMediaPlayer();
					player.MediaOpened += (sender, args) =>
					{
						_logger.Trace("DynaPlayer: Loaded video - " + currentBit);
						loadEvent.Set();
					};
					player.MediaEnded += (sender, args) =>
					{
						lock (_sync)
						{
							_endflag |= currentBit;
						}
						CheckMediaEnded();
					};
					player.MediaFailed += (sender, args) =>
					{
						_logger.Trace("DynaPlayer: Loading video failed - " + currentBit);
						loadEvent.Set();
					};
					// Only media players' handles are collected, so the wait in Load covers only
					// these.
					_events.Add(loadEvent);

					if (media.MediaType == MediaType.Audio)
					{
						// Any audio recording marks the session as having no video, and
						// SetupLayout then gives the second column zero width next to a
						// presentation.
						_noVideo = true;
					}
				}

				flagBit <<= 1;
			}

			// With three recordings, (1 << 3) - 1 = 7, which matches the bits 0x1, 0x2 and 0x4
			// assigned in the loop above.
			_endflagTest = (1 << metadata.Recordings.Length) - 1;

			SetupLayout(metadata);
		}

		private PrineraAxElement AddMediaPlayer()
		{
			var player = new PrineraAxElement();
			// The embedded player's own controls and UI are turned off, so playback is driven
			// through the methods of this class.
			player.WinPlayer.axPlayer.Ctlenabled = false;
			player.WinPlayer.axPlayer.uiMode = "none";
			_players.Add(player);
			AddControl(player);
			return player;
		}

		private PresentationPresenter AddPresentationPlayer()
		{
			var player = new PresentationPresenter
			{
				Margin = new Thickness(1)
			};
			AddControl(player);
			return player;
		}

		private void AddControl(UIElement control)
		{
			// The first control added becomes the main view, and every later one goes into
			// MiniVideos.
			_controls.Add(control);
			var count = _controls.Count;

			if (count == 1)
			{
				MainGrid.Children.Add(control);
			}
			else
			{
				MiniVideos.Children.Add(control);
			}
		}

		private void SetupLayout(RecordingSessionMetadata metadata)
		{
			if (_hasPresentation)
			{
				/*
				 * If there is a presentation, always show it. Only show the video if it exists
				 */
				if (_noVideo)
				{
					//No video, only show presentation
					FirstColumn.Width = new GridLength(1, GridUnitType.Star);
					SecondColumn.Width = new GridLength(0);
				}
				else
				{
					//Video and presentation
					MiniVideos.Rows = MiniVideos.Children.Count;
					FirstColumn.Width = GridLength.Auto;
					SecondColumn.Width = new GridLength(1, GridUnitType.Star);
				}
			}
			else
			{
				switch (_controls.Count)
				{
					case 1:
						{
							FirstColumn.Width = new GridLength(1, GridUnitType.Star);
							SecondColumn.Width = new GridLength(0);
							break;
						}
					case 2:
						// MiniVideos holds one control here, so it gets one row.
						MiniVideos.Rows = MiniVideos.Children.Count;

						// The columns split in proportion to natural width; for example, 1280 and
						// 640 give 1280/1920 ≈ 0.67* for the first and 640/1920 ≈ 0.33* for the
						// second.
						double total = metadata.Recordings[0].MediaNaturalWidth + metadata.Recordings[1].MediaNaturalWidth;
						SecondColumn.Width = new GridLength(metadata.Recordings[1].MediaNaturalWidth / total, GridUnitType.Star);
						FirstColumn.Width = new GridLength(metadata.Recordings[0].MediaNaturalWidth / total, GridUnitType.Star);
						break;
					default:
						MiniVideos.Rows = MiniVideos.Children.Count;
						// With three or more controls the split is a fixed 2:1, with one
						// MiniVideos row per extra control.
						FirstColumn.Width = new GridLength(2, GridUnitType.Star);
						SecondColumn.Width = new GridLength(1, GridUnitType.Star);
						break;
				}
			}
		}

		public event EventHandler MediaLoaded;
		public event EventHandler MediaEnded;

		private void OnMediaLoaded()
		{
			MediaLoaded?.Invoke(this, EventArgs.Empty);
		}

		private void OnMediaEnded()
		{
			MediaEnded?.Invoke(this, EventArgs.Empty);
		}

		private void CheckMediaEnded()
		{
			// MediaEnded is raised only when every recording's bit is set; Rewind and Reset clear
			// the bits again.
			if (_endflag != _endflagTest) return;

			Stop();

			OnMediaEnded();
		}

		public void Load(RecordingSessionMetadata metadata)
		{
			_logger.Trace("DynaPlayer: Load");

			// Reset unsignals the load handles and closes the players first, so the wait below
			// completes only on events from this load.
			Reset();

			if (metadata == null) return;

			// The wait runs on a pool thread so it does not block the UI thread, and OnMediaLoaded
			// is marshalled back with Dispatcher.Invoke.
			ThreadPool.QueueUserWorkItem(a =>
			{
				_logger.Trace("DynaPlayer: Waiting for media to load");
				//Give the players a moment to start loading so don't be too quick about it
				Thread.Sleep(1000);
				// Blocks a pool thread until every player has raised MediaOpened or MediaFailed.
				WaitHandle.WaitAll(_events.ToArray());
				_logger.Trace("DynaPlayer: All media loaded");
				System.Windows.Application.Current.Dispatcher.Invoke(OnMediaLoaded);
			});

			if (metadata.Recordings.Length > 1)
			{
				bool hasPPT = false;
				// ToArray runs this projection immediately, so the presentation view is loaded
				// here, before its Duration is used for the start offset below.
				var durations = metadata.Recordings.Select(x =>
				{
					if (x.MediaType != MediaType.Presentation)
					{
						string full = x.GetFullFilePath();
						var dur = MediaInfo.GetDuration(full);

						return new
						{
							x.ID,
							x.MediaType,
							Duration = dur,
							x.StartTime
						};
					}

					hasPPT = true;
					_pptCtx.Load(metadata);

					return new
					{
						x.ID,
						x.MediaType,
						Duration = _pptCtx.Duration.TotalSeconds,
						StartTime = 0L
					};
				}).ToArray();

				var master = durations[0];
				master = null;

				foreach (var result in durations)
				{
					// The master is the non-webcam, non-presentation recording with the latest
					// StartTime, or the first webcam recording when there is none; it drives
					// position, duration and sound.
					if (result.MediaType == MediaType.Presentation || result.MediaType == MediaType.Webcam) continue;

					if (master == null)
					{
						master = result;
					}
					else
					{
						if (result.StartTime > master.StartTime)
						{
							master = result;
						}
					}

				}

				if (master == null)
				{
					// This is reached only when every non-presentation recording is a webcam.
					master = durations.First(x => x.MediaType == MediaType.Webcam);
				}


				for (int i = 0; i < metadata.Recordings.Length; i++)
				{
					//if there is a PPT then the media players will be at offset+1
					var media = metadata.Recordings[i];
					if (media.MediaType == MediaType.Presentation)
					{
						// A presentation longer than the master skips its surplus: 130 s against a
						// 100 s master gives a start offset of 30 s, while a shorter one starts at
						// 0.
						_pptCtx.StartOffset = _pptCtx.Duration.TotalSeconds < master.Duration ? 0 : _pptCtx.Duration.TotalSeconds - master.Duration;
						continue;
					}

					if (media.MediaType == MediaType.Webcam)
					{
						var player = _players[_hasPresentation ? i - 1 : i];
						player.LoadMedia(new Uri(media.GetFullFilePath(), UriKind.Absolute));
						var offset = 0;
						player.StartOffset = offset;

						if (master.ID == media.ID)
						{
							_controller = player;
							// Only the controller is unmuted; every other player gets volume 0
							// after the loop.
							_controller.WinPlayer.axPlayer.settings.mute = false;
						}

						continue;
					}

					var offset2 = _hasPresentation ? i - 1 : i;

					var player2 = _players[offset2];
					player2.LoadMedia(new Uri(media.GetFullFilePath(), UriKind.Absolute));
					double offsetSeconds = 0;
					player2.StartOffset = offsetSeconds;

					if (master.ID == media.ID)
					{
						_controller = player2;
						_controller.WinPlayer.axPlayer.settings.mute = false;
					}
				}
			}
			else
			{
				// With a single recording, its player becomes the controller and is stopped after
				// loading, so it waits for Play.
				var media = metadata.Recordings[0];
				var player = _players[0];
				player.LoadMedia(new Uri(media.GetFullFilePath(), UriKind.Absolute));
				player.StartOffset = 0;
				player.Stop();

				_controller = player;

				_controller.WinPlayer.axPlayer.settings.mute = false;
			}

			//Silence every player except the controller
			foreach (var player in _players.Where(x => x != _controller))
			{
				player.WinPlayer.axPlayer.settings.volume = 0;
			}

			_logger.Trace("DynaPlayer: Load Complete");
		}

		public void Pause()
		{
			// The presentation is paused only when the session has one; each media player is then
			// paused on its own.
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

			//Ensure related media positions are updated
			Seek(_controller.WinPlayer.axPlayer.Ctlcontrols.currentPosition);
			_players.ForEach(x => x.Play());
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

			Stop();
			Seek(0);

			// Clearing the end bits lets CheckMediaEnded raise MediaEnded again on the next full
			// playthrough.
			_endflag = 0;
		}

		public void Seek(double value)
		{
			if (_hasPresentation)
			{
				_pptCtx.Seek(value);
			}

			_players.ForEach(x => x.Seek(value));
		}

		public TimeSpan Position
		{
			// Position and Duration read only the controller, in seconds, so they need Load to
			// have set _controller; Play relies on it too.
			get { return TimeSpan.FromSeconds(_controller.WinPlayer.axPlayer.Ctlcontrols.currentPosition); }
			set { _controller.WinPlayer.axPlayer.Ctlcontrols.currentPosition = value.TotalSeconds; }
		}

		public TimeSpan Duration
		{
			get { return TimeSpan.FromSeconds(_controller.WinPlayer.axPlayer.currentMedia.duration); }
		}

		public void ReleaseFile()
		{
			if (_hasPresentation)
			{
				_pptCtx.ReleaseFile();
			}

			_players.ForEach(x => x.Close());
		}

		private void Reset()
		{
			// Handles go back to unsignalled so the next WaitAll waits for new open or fail
			// events.
			_events.ForEach(x => x.Reset());
			_players.ForEach(x => x.Close());
			_endflag = 0;
		}

		private void Cleanup()
		{
			// Undoes what the constructor built: it disposes the load handles, empties both
			// panels, closes the players and clears the layout and controller state.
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
	}
}
