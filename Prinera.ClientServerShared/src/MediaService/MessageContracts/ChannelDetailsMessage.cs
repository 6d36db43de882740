/*
 * Message-contract form of a channel's details, sending id, name, description and the two flags as
 * headers that must be understood. Unlike the REST data contract, it carries no URL, media list or
 * logo.
 */
using System;
using System.ServiceModel;

namespace Prinera.ClientServerShared.MediaService.MessageContracts
	{
	[MessageContract]
	public class ChannelDetailsMessage : IDisposable
			{
		[MessageHeader(MustUnderstand = true)]
		public long Id;

		[MessageHeader(MustUnderstand = true)]
		public string Name;

		[MessageHeader(MustUnderstand = true)]
		public string Description;

		[MessageHeader(MustUnderstand = true)]
		public bool IsDisabled;

		[MessageHeader(MustUnderstand = true)]
		public bool IsPrivate;

		private bool _disposed;

		public void Dispose()
				{
				this.Dispose(true);
				GC.SuppressFinalize(this);
				}

		~ChannelDetailsMessage()
				{
				this.Dispose(false);
				}

		/// <summary>
		/// Holds no resources, so disposal only records the flag.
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
