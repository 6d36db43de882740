using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.ServiceResponse;
using System;
using System.IO;
using System.ServiceModel;

namespace Prinera.ClientServerShared.MediaService.MessageContracts
	{
	/// <summary>
	/// Contains the message sent by the service to the client after uploading the media to the service.
	/// </summary>
	[MessageContract]
	public class MediaTransferResponseMessage : IDisposable
			{
		#region Properties
		/// <summary>
		/// media meta data object
		/// </summary>
		[MessageHeader(MustUnderstand = true)]
		public MediaMetadata MediaDetails;

		/// <summary>
		/// Represents the Base64 MD5 hash value of the file.
		/// </summary>
		[MessageHeader(MustUnderstand = true)]
		public string Md5Hash;

		/// <summary>
		/// Represents the file size including metadata and actual media data.
		/// </summary>
		[MessageHeader(MustUnderstand = true)]
		public long FileSize;

		/// <summary>
		/// Media content
		/// </summary>
		[MessageBodyMember(Order = 1)]
		public Stream MediaStream;

		/// <summary>
		/// Created in the constructor so a successful response still carries a non-null error
		/// object.
		/// </summary>
		[MessageHeader(MustUnderstand = true)]
		public ServiceError ReturnError;
		#endregion

		#region Dispose

		private bool disposed;

		public MediaTransferResponseMessage()
				{
				ReturnError = new ServiceError();
				}

		public void Dispose()
				{
				Dispose(true);
				GC.SuppressFinalize(this);
				}

		~MediaTransferResponseMessage()
				{
				Dispose(false);
				}

		/// <summary>
		/// Closes the stream even when called from the finalizer; Close errors are swallowed and
		/// the field is always cleared, so a second call does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
				{
				if (!this.disposed)
						{
						try
								{
								if (this.MediaStream != null)
										{
										this.MediaStream.Close();
										}
								}
						catch
								{
								}
						finally
								{
								this.MediaStream = null;
								}

						// Note disposing has been done.
						disposed = true;
						}
				}
		#endregion
		}
	}
