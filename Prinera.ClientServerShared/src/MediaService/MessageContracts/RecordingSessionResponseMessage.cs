/*
 * Response giving a recording session's id and the URI to reach it, both as headers the receiver
 * must understand.
 */
using System;
using System.ServiceModel;

namespace Prinera.ClientServerShared.MediaService.MessageContracts
	{
	[MessageContract]
	public class RecordingSessionResponseMessage : IDisposable
			{
		[MessageHeader(MustUnderstand = true)]
		public Guid RecordingSessionId;

		[MessageHeader(MustUnderstand = true)]
		public Uri RecordingSessionAccessUri;

		#region IDisposable Members
		private bool disposed;

		public void Dispose()
				{
				Dispose(true);
				GC.SuppressFinalize(this);
				}

		~RecordingSessionResponseMessage()
				{
				Dispose(false);
				}

		protected virtual void Dispose(bool disposing)
				{
				if (!this.disposed)
						{
						disposed = true;
						}
				}

		/// <summary>
		/// Formats as the session id, a space, then the URI; a null URI leaves a trailing space
		/// after the id.
		/// </summary>
		public override string ToString()
				{
				return String.Format("{0} {1}",
						RecordingSessionId,
						RecordingSessionAccessUri
						);
				}
		#endregion
		}
	}
