/*
 * Base response for a media item, giving its id, access URI and recording session id as mandatory
 * headers; the metadata response derives from it.
 */
using System;
using System.ServiceModel;

namespace Prinera.ClientServerShared.MediaService.MessageContracts
	{
	[MessageContract]
	public class MediaResponseMessage : IDisposable
			{
		[MessageHeader(MustUnderstand = true)]
		public Guid MediaId;

		[MessageHeader(MustUnderstand = true)]
		public Uri MediaAccessUri;

		[MessageHeader(MustUnderstand = true)]
		public Guid RecordingSessionId;

		#region IDisposable Members
		private bool disposed;

		public void Dispose()
				{
				Dispose(true);
				GC.SuppressFinalize(this);
				}

		~MediaResponseMessage()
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
		/// Shows only the id and the access URI, and a null URI prints as empty.
		/// </summary>
		public override string ToString()
				{
				return String.Format("{0} {1}",
						MediaId,
						MediaAccessUri
						);
				}
		#endregion
		}
	}
