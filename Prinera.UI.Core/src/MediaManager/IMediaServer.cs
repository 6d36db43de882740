using System;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Prinera Server interface 
    /// Contains methods to implement Prinera Server interactions
    /// </summary>
    public interface IMediaServer : IDisposable
    {
        /// <summary>
        /// Gets the server location where the content is uploaded.
        /// </summary>
        IMediaContent MediaContent { get; }

        /// <summary>
        /// Occurs when an asynchronous media upload operation completes.
        /// </summary>
        event OnUploadFileCompletedEventHandler UploadFileCompleted;

        /// <summary>
        /// Occurs when progress is made during an upload operation.
        /// </summary>
        event OnUploadProgressChangedEventHandler UploadProgressChanged;

        /// <summary>
        /// Upload Media Content to the server
        /// </summary>
        /// <param name="serverUri">Sever Uri where the content of passed as a parameter will be uploaded</param>
        /// <param name="mediaContent">Media Content to be uploaded</param>
        bool UploadMedia(string serverUri, IMediaContent mediaContent);

        /// <summary>
        /// Cancels media upload to the server
        /// </summary>
        bool CancelMediaUpload();
    }
}
