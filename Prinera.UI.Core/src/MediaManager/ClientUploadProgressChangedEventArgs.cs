using Prinera.Contracts.Metadata;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Client event argument class for media upload progress change event
    /// </summary>
    public class ClientUploadProgressChangedEventArgs : ServerUploadProgressChangedEventArgs
    {
        /// <summary>
        /// Client event argument constructor for media upload progress change event
        /// </summary>
        public ClientUploadProgressChangedEventArgs(int progressPercentage, object userState)
            : base(progressPercentage, userState)
        {
        }
    }
}
