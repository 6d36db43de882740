using System;
using Prinera.Contracts.Metadata;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Server event argument class for media upload event
    /// </summary>
    public class ServerUploadFileCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        /// <summary>
        /// Server event argument constructor for media upload event
        /// </summary>
        public ServerUploadFileCompletedEventArgs(Exception error, bool cancelled, object userState)
            : this(error, cancelled, userState, null)
        {
        }

        /// <summary>
        /// Server event argument constructor for media upload event
        /// </summary>
        public ServerUploadFileCompletedEventArgs(Exception error, bool cancelled, object userState, IMediaContent mediaContent)
                   : base(error, cancelled, userState)
        {
            // This may be null; the three-argument constructor always passes null.
            this._mediaContent = mediaContent;
        }

        /// <summary>
        /// Media Content uploaded to the server
        /// </summary>
        public IMediaContent MediaContent
        {
            get
            {
                return _mediaContent;
            }
        }

        private IMediaContent _mediaContent;
    }
}
