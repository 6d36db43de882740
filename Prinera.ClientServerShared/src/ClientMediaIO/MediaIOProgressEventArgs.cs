/*
 * Holds one media transfer's progress: the operation id, total bytes, bytes processed so far and
 * their ratio. ClientFileMediaIO passes processed divided by total as that ratio. Values are
 * settable only through the constructor, and the parameterless one leaves all of them at their
 * defaults.
 */
using System;

namespace Prinera.ClientServerShared.ClientMediaIO
{
	public class MediaIOProgressEventArgs : EventArgs
	{
		public MediaIOProgressEventArgs() { }

		public MediaIOProgressEventArgs(Guid operationId, long mediaFileSizeBytes, long mediaFileSizeProcessedBytes, float mediaFileOperationProgress)
		{
			this.OperationId = operationId;
			this.MediaFileSizeBytes = mediaFileSizeBytes;
			this.MediaFileSizeProcessedBytes = mediaFileSizeProcessedBytes;
			this.MediaFileOperationProgress = mediaFileOperationProgress;
		}
		public Guid OperationId
		{
			get; private set;
		}
		public long MediaFileSizeBytes
		{
			get; private set;
		}
		public long MediaFileSizeProcessedBytes
		{
			get; private set;
		}
		public float MediaFileOperationProgress
		{
			get; private set;
		}
	}
}
