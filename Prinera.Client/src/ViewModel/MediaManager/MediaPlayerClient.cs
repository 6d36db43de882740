/*
 * Plays recorded media through one media player control and exposes that control plus two webcam
 * preview players to callers of IMediaPlayerClient. The media file is found by joining the storage
 * folder, read from the application settings, with the current output file name. Play, stop and
 * the preview players are forwarded as they are.
 */
using System.IO;
using Prinera.Contracts;
using Prinera.Contracts.Metadata;
using Prinera.UI.Core.MediaManager;
using Prinera.UI.Core.MediaPlayer;

namespace Prinera.Client.ViewModel.MediaManager
{
    internal class MediaPlayerClient : IMediaPlayerClient
    {
        private MediaPlayerControl _mediaPlayer;
        private IWebCamPreviewPlayer _webCamPreviewPlayer;
        /// <summary>
        /// Not set by the constructor, so it stays null until SettingsPreviewPlayer is assigned.
        /// </summary>
        private IWebCamPreviewPlayer _settingswebCamPreviewPlayer;
        private MediaPlayerMode _playerMode;

        public MediaPlayerClient()
        {
            _mediaPlayer=new MediaPlayerControl();
            _webCamPreviewPlayer=new WebCamPreviewPlayer();
        }

        /// <summary>
        /// Plays the last output file (currentMediaFile) from the storage folder; false when there
        /// is none.
        /// </summary>
        public bool LoadMedia(bool currentMediaFile)
        {
            // Example: with currentMediaFile true and MediaOutputFileName "a.mp4", the file is the
            // storage folder joined with "a.mp4". With currentMediaFile false, or a null or empty
            // name, file is null and the method returns false.
            var file = currentMediaFile && !string.IsNullOrEmpty(MediaOutputFileName) ? Path.Combine(MediaStoragePath, MediaOutputFileName) : null;
            if (file == null || !File.Exists(file))
                return false;
            // Reuses the control's current media type and UI mode, so only the file being played
            // changes.
            _mediaPlayer.Play(_mediaPlayer.MediaType, file, _mediaPlayer.UiMode);
            return true;
        }

        /// <summary>
        /// Returns true on every path; nothing here checks whether the control actually started.
        /// </summary>
        public bool PlayMedia()
        {
            _mediaPlayer.Play();
            return true;
        }

        public bool StopMedia()
        {
            _mediaPlayer.Stop();
            return true;
        }

        public void SetMediaCommandContext(MediaPlayerMode playerMode)
        {
            _playerMode = playerMode;
        }

        public IMediaPlayer MediaPlayer
        {
            get { return _mediaPlayer; }
        }

        public IWebCamPreviewPlayer PreviewPlayer
        {
            get { return _webCamPreviewPlayer; }
            set { _webCamPreviewPlayer = value; }
        }

        public IWebCamPreviewPlayer SettingsPreviewPlayer
        {
            get { return _settingswebCamPreviewPlayer; }
            set { _settingswebCamPreviewPlayer = value; }
        }

        public bool AllowMultipleRecording { get; set; }

        /// <summary>
        /// mediaType is not consulted, so every media type gets the same single
        /// MediaOutputFileName.
        /// </summary>
        public string GetMediaOutputFilename(MediaType mediaType)
        {
            return MediaOutputFileName;
        }

        public string MediaOutputFileName { get; set; }

        public string MediaStoragePath
        {
            // Read from the settings on each access, so a changed storage location takes effect at
            // the next LoadMedia.
            get { return AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"); }
        }
    }
}
