using System;
using System.Drawing;
using Prinera.Contracts.Metadata;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Class for Custom Serialiazion
    /// </summary>
    [Serializable]
    public class MediaContent : MediaContentBase
    {
        /// <summary>
        /// This is the only write path for the server file link outside the class hierarchy;
        /// ServerFacade sets it after a successful upload.
        /// </summary>
        internal string SetMediaServerFileLink
        {
            set { this.SetMediaServerFile = value; }
        }

        /// <summary>
        /// Constructor for MediaContent
        /// </summary>
        public MediaContent(MediaType mediaType, string mediaFile)
            : this(mediaType, mediaFile, string.Empty)
        {
        }

        /// <summary>
        /// Constructor for MediaContent with MediaTitle
        /// </summary>
        public MediaContent(MediaType mediaType, string mediaFile, string mediaTitle)
            : this(mediaType, mediaFile, mediaTitle, null)
        {
        }

        /// <summary>
        /// Custom Constructor for MediaContent with Image
        /// </summary>
        public MediaContent(MediaType mediaType, string mediaFile, string mediaTitle, Image mediaFileImage)
            : base(mediaType, mediaFile, mediaTitle, mediaFileImage)
        {
        }
    }
}
