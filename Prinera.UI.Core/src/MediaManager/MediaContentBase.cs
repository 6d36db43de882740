using System;
using System.Drawing;
using Prinera.Contracts.Metadata;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Class to keep the content information
    /// </summary>
    [Serializable]
    public class MediaContentBase : IMediaContent
    {
        #region Public Methods
        /// <summary>
        /// Constructor for MediaContent with Image
        /// </summary>
        public MediaContentBase(MediaType mediaType, string mediaFile, string mediaTitle, Image mediaFileImage)
        {
            // Null arguments are stored as given and replace the empty-string field defaults.
            this.MediaFileType = mediaType;
            this.MediaFile = mediaFile;
            this.MediaTitle = mediaTitle;
            this.MediaFileImage = mediaFileImage;
        }

        /// <summary>
        /// Get or Set media content type
        /// </summary>
        public MediaType MediaFileType
        {
            get { return this._mediaType; }
            set { this._mediaType = value; }
        }

        /// <summary>
        /// Get or Set media content title
        /// </summary>
        public string MediaTitle
        {
            get { return this._mediaTitle; }
            set { this._mediaTitle = value; }
        }

        /// <summary>
        /// Get or Set media content file
        /// </summary>
        public string MediaFile
        {
            get { return this._mediaFile; }
            set { this._mediaFile = value; }
        }

        /// <summary>
        /// Get path of content file as stored in server
        /// </summary>
        public string MediaServerFile
        {
            get { return this._mediaServerFile; }
        }

        /// <summary>
        /// This is write-only, so MediaServerFile stays empty until an upload completes and sets
        /// it.
        /// </summary>
        protected internal string SetMediaServerFile
        {
            set { this._mediaServerFile = value; }
        }

        /// <summary>
        /// Get or Set media content file image
        /// </summary>
        public System.Drawing.Image MediaFileImage
        {
            get { return this._mediaFileImage; }
            set { this._mediaFileImage = value; }
        }

        /// <summary>
        /// Set Media upload status
        /// </summary>
        public bool MediaUploaded
        {
            get { return _mediaUploaded; }
            set { _mediaUploaded = value; }
        }

        #endregion

        #region Private Declarations
        private string _mediaTitle = string.Empty;
        private string _mediaFile = string.Empty;
        private string _mediaServerFile = string.Empty;

        private MediaType _mediaType;
        /// <summary>
        /// The image is held by reference and is not disposed here. Under [Serializable], it is
        /// serialized along with the object.
        /// </summary>
        private System.Drawing.Image _mediaFileImage;

        private bool _mediaUploaded;
        #endregion
    }
}
