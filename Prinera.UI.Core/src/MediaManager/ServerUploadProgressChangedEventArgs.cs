using System.ComponentModel;
using Prinera.Contracts.Metadata;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Server event argument class for media upload progress change event
    /// </summary>
    public class ServerUploadProgressChangedEventArgs : System.ComponentModel.ProgressChangedEventArgs
    {
        /// <summary>
        /// Server event argument constructor for media upload progress change event
        /// </summary>
        public ServerUploadProgressChangedEventArgs(int progressPercentage, object userState)
            : base(progressPercentage, userState)
        {
        }
    }
}
