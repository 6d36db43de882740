using System.Windows.Forms;
using Prinera.Contracts.Metadata;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Media Player Client interface 
    /// Contains methods to interact with Media Player Client
    /// </summary>
    public interface IMediaPlayerClient
    {
        #region Methods

        /// <summary>
        /// Loads and play the media that is configured in the player control
        /// </summary>
        bool LoadMedia(bool currentMediaFile);

        /// <summary>
        /// Plays the media from the player
        /// </summary>
        bool PlayMedia();

        /// <summary>
        /// Stops the media currently playing in the player
        /// </summary>
        bool StopMedia();

        /// <summary>
        /// Set the mode for player to determine which control houses the command
        /// </summary>
        void SetMediaCommandContext(MediaPlayerMode playerMode);

        #endregion

        #region Properties

        /// <summary>
        /// Gets the media player object
        /// </summary>
        IMediaPlayer MediaPlayer { get; }

        /// <summary>
        /// Get or Set media recording preview player
        /// </summary>
        IWebCamPreviewPlayer PreviewPlayer { get; set; }

        /// <summary>
        /// Get or Set settings preview player
        /// </summary>
        IWebCamPreviewPlayer SettingsPreviewPlayer { get; set; }

        /// <summary>
        /// Get or Set allow multiple recording
        /// </summary>
        bool AllowMultipleRecording { get; set; }

        /// <summary>
        /// Get media recording/published file folder
        /// </summary>
        string MediaStoragePath { get; }

        /// <summary>
        /// Get or Set media output file name
        /// </summary>
        string MediaOutputFileName { get; set; }

        /// <summary>
        /// Get the recording/output file name for specified media type
        /// </summary>
        string GetMediaOutputFilename(MediaType mediaType);

        #endregion
    }
}
