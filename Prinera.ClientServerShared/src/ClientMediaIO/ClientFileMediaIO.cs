/*
 * Copies media between a local file and a stream supplied by the caller, in 32 KB chunks. It
 * raises a progress event after each chunk when the total size is known. DownloadMediaFile writes
 * a stream into a new file, and UploadMediaFile reads a file into a stream. Both set
 * SourceFileSize before calling PerformReadWrite, which uses that size to decide whether to report
 * progress. Each event carries the OperationId given at construction. Neither method closes or
 * rewinds the caller's stream.
 */
using System;
using System.IO;
using Prinera.ClientServerShared.Utilities;

namespace Prinera.ClientServerShared.ClientMediaIO
{
    public class ClientFileMediaIO: IClientMediaIO
    {
        #region Constructors
		public ClientFileMediaIO(Guid operationId)
		{
			this.OperationId = operationId;
		}

        #endregion

		#region IClientMediaIO members

		public event EventHandler<MediaIOProgressEventArgs> MediaOperationProgress;

		public long SourceFileSize { get; private set; }
		public string SourceFileMd5Hash { get; private set; }

        public void DownloadMediaFile(string destinationMediaFilePath, Stream sourceStream)
        {
            ArgumentHelper.CheckNotNullOrEmpty("destinationMediaFilePath", destinationMediaFilePath);
            ArgumentHelper.CheckNotNull("sourceStream", sourceStream);

            // A stream that can't seek has no length, so the size is set to 0 and progress events
            // are off for this copy.
            this.SourceFileSize = sourceStream.CanSeek ? sourceStream.Length : 0;
            // FileMode.Create replaces any existing file at the path, truncating it before the
            // copy.
            using (Stream fileStream = new FileStream(destinationMediaFilePath, FileMode.Create))
            {
                PerformReadWrite(sourceStream, fileStream);
            }
        }

        public IAsyncResult BeginDownloadMediaFile(string destinationMediaFilePath, Stream sourceStream)
        {
            throw new NotImplementedException();
        }

        public IAsyncResult EndDownloadMediaFile(IAsyncResult beginDownloadMediaFileAsynchResult)
        {
            throw new NotImplementedException();
        }

        public void UploadMediaFile(string sourceMediaFilePath, Stream destinationStream)
        {
            ArgumentHelper.CheckNotNullOrEmpty("sourceMediaFilePath", sourceMediaFilePath);
            ArgumentHelper.CheckNotNull("destinationStream", destinationStream);

            using (Stream fileStream = new FileStream(sourceMediaFilePath, FileMode.Open, FileAccess.Read))
            {
                // Set before copying because PerformReadWrite reads it; an empty file gives 0 and
                // so no events.
                this.SourceFileSize = fileStream.Length;
                PerformReadWrite(fileStream, destinationStream);
            }
        }

        public IAsyncResult BeginUploadMediaFile(string sourceMediaFilePath, Stream destinationStream)
        {
            throw new NotImplementedException();
        }

        public IAsyncResult EndUploadMediaFile(IAsyncResult beginUploadMediaFileAsynchResult)
        {
            throw new NotImplementedException();
        }

		public Guid OperationId
		{
			get;
			set;
		}

		#endregion

		#region Protected members

		protected void OnMediaOperationProgress(MediaIOProgressEventArgs eventArg)
		{
			// Skips raising the event when no handler is subscribed.
			if (this.MediaOperationProgress != null)
			{
				this.MediaOperationProgress(this, eventArg);
			}
		}

		#endregion

        #region Private methods

		private void PerformReadWrite(Stream sourceStream, Stream destinationStream)
        {
            const int _readBufferSize = 32 * 1024;

            byte[] buffer = new byte[_readBufferSize];
			int read;
			long totalRead = 0;
			// Checked once per copy. Because it needs a positive size, the division in
			// GetProgressEvetnArg never divides by zero.
			bool notifyProgress = SourceFileSize > 0;
			while ((read = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
			{
				destinationStream.Write(buffer, 0, read);
				totalRead += read;
				if (notifyProgress)
				{
					// Each event receives the running total of bytes written so far.
					this.OnMediaOperationProgress(this.GetProgressEvetnArg(this.SourceFileSize, totalRead));
				}
			}
        }
		private MediaIOProgressEventArgs GetProgressEvetnArg(long mediaLength,long totalProcessedBytes)
		{
			// The float cast avoids integer division. For example, 32768 of 100000 bytes gives
			// 0.32768, where long division would give 0.
			return new MediaIOProgressEventArgs(this.OperationId, mediaLength, totalProcessedBytes, (float)totalProcessedBytes / mediaLength);
		}

        #endregion

    }
}
