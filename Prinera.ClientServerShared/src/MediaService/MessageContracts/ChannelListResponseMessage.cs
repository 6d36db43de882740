/*
 * Message-contract form of a user's channel list, with the channels and the error sent as headers.
 */
using System;
using System.ServiceModel;
using Prinera.ClientServerShared.ServiceResponse;

namespace Prinera.ClientServerShared.MediaService.MessageContracts
	{
	[MessageContract]
	public class ChannelListResponseMessage : IDisposable
			{
		[MessageHeader(MustUnderstand = true)]
		public int UserId;

		/// <summary>
		/// Only this header omits MustUnderstand, and it is named Channels on the wire rather than
		/// ChannelArray.
		/// </summary>
		[MessageHeader(Name = "Channels")]
		public ChannelDetailsMessage[] ChannelArray;

		[MessageHeader(MustUnderstand = true)]
		public ServiceError ReturnError;

		private bool _disposed;

		public void Dispose()
				{
				this.Dispose(true);
				GC.SuppressFinalize(this);
				}

		~ChannelListResponseMessage()
				{
				this.Dispose(false);
				}

		/// <summary>
		/// Only marks the instance disposed, so later calls return at once.
		/// </summary>
		protected virtual void Dispose(bool disposing)
				{
				if (!this._disposed)
						{
						// Indicate that the instance has been disposed.
						this._disposed = true;
						}
				}
		}
	}
