using Prinera.Contracts.Metadata;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Client event argument class for media upload event
    /// </summary>
    public class ClientUploadFileCompletedEventArgs : ServerUploadFileCompletedEventArgs
    {
        /// <summary>
        /// Client event argument constructor for media upload event
        /// </summary>
        public ClientUploadFileCompletedEventArgs(System.Exception error, bool cancelled, object userState)
            : this(error, cancelled, userState, null)
        {
        }

        /// <summary>
        /// Client event argument constructor for media upload event
        /// </summary>
        public ClientUploadFileCompletedEventArgs(System.Exception error, 
                                                  bool cancelled, 
                                                  object userState, 
                                                  IMediaContent mediaContent) : base(error, cancelled, userState, mediaContent)
        {
        }
    }
}
