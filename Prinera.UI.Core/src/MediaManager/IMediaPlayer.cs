using Prinera.Contracts.Metadata;
using System;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Media Player interface 
    /// Contains methods to interact with Media Player control
    /// </summary>
    public interface IMediaPlayer
    {
        #region Methods

        /// <summary>
        /// Play media file configured in the MediaPlayer client
        /// </summary>
        void Play();

        /// <summary>
        /// Play specified media file in Media Player
        /// </summary>
        void Play(MediaType mediaType, string url, MediaPlayerUiMode uiMode);

        /// <summary>
        /// Stop all media files playing 
        /// </summary>
        void Stop();

        /// <summary>
        /// Pause media file that is currently playing
        /// </summary>
        void Pause();

        /// <summary>
        /// Record A/V source to specified media type
        /// </summary>
        void Record(MediaType mediaType, short countDownTime);

        /// <summary>
        /// Show/hide MediaPlayer text.
        /// </summary>
        /// <param name="show">Boolean value to show/hide</param>
        void ShowMediaPlayerText(bool show);

        /// <summary>
        /// Show the MediaPlayer with the specified text and then hide it
        /// Will be visible for 3 seconds.
        /// </summary>
        /// <param name="textToDisplay">Text</param>
        void ShowMediaPlayerText(string textToDisplay);

        /// <summary>
        /// Show or Hide the MediaPlayer with the specified text.
        /// </summary>
        /// <param name="textToDisplay">Text</param>
        /// <param name="show">Boolean value to show/hide</param>
        void ShowMediaPlayerText(string textToDisplay, bool show);

        #endregion

        #region Properties

        /// <summary>
        /// CountDown time before Recorning starts.
        /// </summary>
        short CountDownTime { get; set; }

        /// <summary>
        /// Gets the current countdown time before recording starts.
        /// </summary>
        short CurrentCountDownTime { get; }

        /// <summary>
        /// Gets or Sets the Text that needs to be displayed.
        /// </summary>
        string MediaPlayerText { get; set; }

        /// <summary>
        /// Get or set media file type
        /// </summary>
        MediaType MediaType { get; set; }

        /// <summary>
        /// Get or set the Ui Mode of the Media Player
        /// </summary>
        MediaPlayerUiMode UiMode { get; set; }

        #endregion

        #region Notification

        /// <summary>
        /// StateChanged event for MediaPlayer state changed event
        /// </summary>
        event StateChangedEventHandler StateChanged;

        /// <summary>
        /// BeforeEnterFullScreenMode event to enter full screen mode
        /// </summary>
        event BeforeEnterFullScreenModeEventHandler BeforeEnterFullScreenMode;

        /// <summary>
        /// Gets the handle for Media Player
        /// </summary>
        IntPtr MediaPlayerHandle { get; }

        #endregion
    }
}
