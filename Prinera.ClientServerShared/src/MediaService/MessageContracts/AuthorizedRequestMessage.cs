/*
 * Base message contract whose authorization token travels as a header the receiver must
 * understand, with subclasses adding their own headers.
 */
using System;
using System.ServiceModel;

namespace Prinera.ClientServerShared.MediaService.MessageContracts
	{
	[MessageContract]
	public class AuthorizedRequestMessage : IDisposable
			{
		[MessageHeader(MustUnderstand = true)]
		public AuthorizationToken AuthorizationToken;

		#region IDisposable Members
		private bool disposed;

		public void Dispose()
				{
				Dispose(true);
				GC.SuppressFinalize(this);
				}

		~AuthorizedRequestMessage()
				{
				Dispose(false);
				}

		/// <summary>
		/// Only sets the flag, so repeated calls do nothing more; the media transfer request
		/// overrides this to close its stream.
		/// </summary>
		protected virtual void Dispose(bool disposing)
				{
				if (!this.disposed)
						{
						disposed = true;
						}
				}
		#endregion
		}


	}
