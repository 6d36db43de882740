/*
 * A WinForms user control that stands in as a media player: it switches a split container between
 * an upper panel, treated as the player area, and a lower panel holding one label used for status
 * text and countdown digits. Play shows the upper panel and Stop shows the lower one again with
 * the stored text. Record sets a countdown, starts a one-second timer and, unless the media type
 * is GoToExternalWeb, pumps messages until the timer handler reaches zero and stops it. The
 * handler then picks the visible panel by media type. The label font is 72 point for countdown
 * digits and 36 point for text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Prinera.Contracts.Metadata;
using Prinera.UI.Core;
using Prinera.Utilities.General;
using MediaManager = Prinera.UI.Core.MediaManager;
using System.Threading;

namespace Prinera.UI.Core.MediaPlayer
{
    public partial class MediaPlayerControl : UserControl, MediaManager.IMediaPlayer
    {
        #region Constants

        /// <summary>
        /// Used whenever CountDownTime is given zero or a negative value.
        /// </summary>
        private const short Default_Countdown_Time = 3;

        #endregion

        private short _countDownTime;
        /// <summary>
        /// Counts down from _countDownTime on each tick of tmrCountdown and is reset whenever
        /// CountDownTime is assigned.
        /// </summary>
        private short _currentCountDownTime;
        private string _mediaPlayerText = string.Empty;
        private MediaType _mediaType;

        /// <summary>
        /// Field to represent the UIMode the PlayerControl will be shown.
        /// </summary>
        private MediaManager.MediaPlayerUiMode _uiMode;

        /// <summary>
        /// Constructor
        /// </summary>
        public MediaPlayerControl()
        {
            InitializeComponent();
            // Expanding the text panel before collapsing the player panel means at most one panel
            // is collapsed at each step, so the label is visible from the start.
            scPlayer.Panel2Collapsed = false;
            scPlayer.Panel1Collapsed = true;
            AddEventHandlers();
        }

        public short CountDownTime
        {
            get
            {
                return _countDownTime;
            }
            set
            {
                // Zero or negative input falls back to 3. For example, Record(type, 0) counts 3,
                // 2, 1.
                if (value <= 0)
                {
                    value = Default_Countdown_Time;
                }
                _countDownTime = value;
                // Assigning the total also restarts the running count, so a new Record always
                // starts from the full value.
                _currentCountDownTime = _countDownTime;                
            }
        }

        public short CurrentCountDownTime
        {
            get { return _currentCountDownTime; }
        }

        #region IMediaPlayer Members

        public MediaType MediaType
        {
            get
            {
                return _mediaType;
            }
            set
            {
                _mediaType = value;
            }
        }

        public IntPtr MediaPlayerHandle
        {
            // Always IntPtr.Zero: this control exposes no native player window.
            get { return IntPtr.Zero; }
        }

        public MediaManager.MediaPlayerUiMode UiMode
        {
            get
            {
                return _uiMode;
            }
            set
            {
                _uiMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the MediaPlayerText property.
        /// </summary>
        public string MediaPlayerText
        {
            get
            {
                return _mediaPlayerText;
            }
            set
            {
                // The label is updated at once at 36 point, but which panel is visible does not
                // change.
                _mediaPlayerText = value;
                SetMediaPlayerDisplayText(_mediaPlayerText);
            }
        }

        public event MediaManager.StateChangedEventHandler StateChanged;

        public event MediaManager.BeforeEnterFullScreenModeEventHandler BeforeEnterFullScreenMode;
        
        public void ShowMediaPlayerText(bool show)
        {
            ShowMediaPlayerText(_mediaPlayerText, show);
        }

        public void ShowMediaPlayerText(string textToDisplay)
        {
            ShowMediaPlayerText(textToDisplay, true);
        }

        public void ShowMediaPlayerText(string textToDisplay, bool show)
        {
            // Here "show" refers to the text: true shows the label panel and hides the player,
            // false does the reverse and leaves the label untouched.
            if (show)
            {
                // A null or empty argument falls back to the stored MediaPlayerText.
                textToDisplay = string.IsNullOrEmpty(textToDisplay) ? _mediaPlayerText : textToDisplay;                
                SetMediaPlayerDisplayText(textToDisplay);
                ShowHideMediaPlayer(false);
            }
            else
            {
                ShowHideMediaPlayer(true);
            }
        }

        public void Play(MediaType mediaType, string url, MediaManager.MediaPlayerUiMode uiMode)
        {
            // Disabling the timer stops any countdown left running by Record before the player
            // panel is shown.
            tmrCountdown.Enabled = false;            
            MediaType = mediaType;
            ShowHideMediaPlayer(true);
            UiMode = uiMode;
            Play();
        }

        /// <summary>
        /// Counts down the given time before recording starts.
        /// </summary>
        /// <param name="countDownTime">The Time (in Seconds) to countdown before recording</param>
        public void Record(MediaType mediaType, short countDownTime)
        {
            MediaType = mediaType;
            CountDownTime = countDownTime;
            UiMode = MediaManager.MediaPlayerUiMode.None;

            // Display the count down timer
            lblCountdown.Font = new Font(lblCountdown.Font.FontFamily, 72, FontStyle.Italic);
            // The starting number is shown at once because the first tick only arrives after one
            // second.
            lblCountdown.Text = _currentCountDownTime.ToString();

            // The handler is attached on every call and removed by the handler itself when the
            // count reaches zero, so each countdown has exactly one subscription.
            tmrCountdown.Tick += tmrCountdown_Tick;
            tmrCountdown.Enabled = true;
            tmrCountdown.Start();

            if (mediaType != MediaType.GoToExternalWeb)
            {
            // The Tick event runs on this UI thread, so the loop must pump messages for the
            // countdown to advance. It returns about when the count reaches zero. For
            // GoToExternalWeb, Record returns at once while the countdown continues.
            while (tmrCountdown.Enabled)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
        }
        }

        public void Stop()
        {
            UiMode = MediaManager.MediaPlayerUiMode.None;
            // Re-assigning the stored text restores the 36 point font that Record replaced with
            // the 72 point countdown font.
            MediaPlayerText = _mediaPlayerText;
            ShowHideMediaPlayer(false);
        }

        #endregion

        public void Play()
        {
        }

        public void Pause()
        {
        }

        #region Event Handlers

        /// <summary>
        /// Timer's (one second) duration event handler - Countdown before playing the media file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tmrCountdown_Tick(object sender, EventArgs e)
        {
            // Example with a count of 3: the ticks leave 2 and then 1, which are shown, and the
            // third tick reaches 0, stops the timer and switches panels.
            _currentCountDownTime--;

            if (0 >= _currentCountDownTime)
            {
                tmrCountdown.Stop();
                tmrCountdown.Enabled = false;
                tmrCountdown.Tick -= tmrCountdown_Tick;
                // Only GoToExternalWeb reveals the player panel when the countdown ends. Every
                // other type shows the text panel again, still showing the last digit.
                ShowHideMediaPlayer(MediaType == MediaType.GoToExternalWeb);
            }
            else
            {
                lblCountdown.Text = _currentCountDownTime.ToString();
            }
        }

        private void tmrInvalidMedia_Tick(object sender, EventArgs e)
        {
            if (StateChanged != null)
            {
                StateChanged(this, new MediaManager.PlayerStateEventArgs(MediaManager.MediaPlayerState.Error));
            }
        }

        #endregion

        private void AddEventHandlers()
        {
        }

        #region Media Player Essentials - Modes, Display Text

        /// <summary>
        /// true shows the player panel and collapses the label panel, false does the opposite. Each
        /// branch expands before it collapses.
        /// </summary>
        private void ShowHideMediaPlayer(bool show)
        {
            if (show)
            {
                scPlayer.Panel1Collapsed = false;
                scPlayer.Panel2Collapsed = true;
            }
            else
            {
                scPlayer.Panel2Collapsed = false;
                scPlayer.Panel1Collapsed = true;
            }
        }

        private void SetMediaPlayerDisplayText(string mediaPlayerText)
        {
            lblCountdown.Font = new Font(lblCountdown.Font.FontFamily, 36, FontStyle.Italic);
            lblCountdown.Text = mediaPlayerText;
        }

        #endregion Media Player Essentials - Modes, Display Text
            
        /// <summary>
        /// Disposes the component and its child controls.
        /// </summary>
        /// <param name="disposing">True to dispose the managed resources; otherwise false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns both timers created by InitializeComponent, so they are disposed
            // here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Carries only a message to the ClientException base.
    /// </summary>
    public class MediaPlayerException : ClientException
    {
        public MediaPlayerException(string message) : base(message){}
    }
}
