using System;
using System.IO;

namespace Prinera.ClientServerShared.ClientMediaIO
{
    /// <summary>
    /// Transfers media files between local files and streams.
    /// </summary>
    public interface IClientMediaIO
    {
		/// <summary>
		/// Raised during transfers whose source size is known.
		/// </summary>
		event EventHandler<MediaIOProgressEventArgs> MediaOperationProgress;

		/// <summary>
		/// When this is zero or less, no progress events are raised.
		/// </summary>
		long SourceFileSize { get; }

        string SourceFileMd5Hash { get; }

        /// <summary>
        /// Download a media file on a synch mode. This method will not return until the file is downloaded and written into to the destination file path.
        /// </summary>
        /// <param name="destinationMediaFilePath">Path to the file the IO class will download and will write the contents from the source.</param>
        /// <param name="sourceStream">Stream whose content will be downloaded.</param>
        void DownloadMediaFile(string destinationMediaFilePath, Stream sourceStream);
        
        /// <summary>
        /// Download a media file on a asynch mode. This method returns immediatelly.
        /// </summary>
        /// <param name="destinationMediaFilePath">Path to the file the IO class will download and will write the contents from the source.</param>
        /// <param name="sourceStream">Stream whose content will be downloaded.</param>
        IAsyncResult BeginDownloadMediaFile(string destinationMediaFilePath, Stream sourceStream);

        /// <summary>
        /// Download callback to be used with the Begin asynch operation.
        /// </summary>
        IAsyncResult EndDownloadMediaFile(IAsyncResult beginDownloadMediaFileAsynchResult);

        /// <summary>
        /// Upload a media file into the media repositories.
        /// </summary>
        void UploadMediaFile(string sourceMediaFilePath, Stream destinationStream);

        /// <summary>
        /// Upload a media file into the media repositories.
        /// </summary>
        IAsyncResult BeginUploadMediaFile(string sourceMediaFilePath, Stream destinationStream);

        /// <summary>
        /// Upload callback to be used with the Begin asynch operation.
        /// </summary>
        IAsyncResult EndUploadMediaFile(IAsyncResult beginUploadMediaFileAsynchResult);
    }
}
