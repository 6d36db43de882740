/*
 * Message-contract form of an embed-code response, carrying the media id, the HTML embed code and
 * an error as mandatory headers.
 */
using System;
using System.ServiceModel;
using Prinera.ClientServerShared.ServiceResponse;

namespace Prinera.ClientServerShared.MediaService.MessageContracts
	{
	[MessageContract]
	public class MediaEmbedHtmlResponseMessage : IDisposable
			{

		[MessageHeader(MustUnderstand = true)]
		public Guid MediaId;

		[MessageHeader(MustUnderstand = true)]
		public string MediaHTMLEmbedCode;

		[MessageHeader(MustUnderstand = true)]
		public ServiceError ReturnError;

		#region IDisposable Members
		private bool disposed;

		public void Dispose()
				{
				Dispose(true);
				GC.SuppressFinalize(this);
				}

		~MediaEmbedHtmlResponseMessage()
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
		/// Prints the id and the embed code separated by a space; ReturnError is left out, so
		/// errors do not show in this text.
		/// </summary>
		public override string ToString()
				{
				return String.Format("{0} {1}",
						MediaId,
						MediaHTMLEmbedCode
						);
				}
		#endregion
		}
	}
