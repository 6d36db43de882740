using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.MediaService.MessageContracts;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Prinera.ClientServerShared.MediaService.MessageContracts
	{
	/// <summary>
	/// Streamed transfer: the single body member is the stream, and all other data must travel as
	/// headers.
	/// </summary>
	[MessageContract]
	[KnownType(typeof(UploadMediaRequestMessage))]
	public class MediaTransferRequestMessage : AuthorizedRequestMessage
			{
		#region Properties

		[MessageHeader(MustUnderstand = true)]
		public MediaMetadata MediaDetails;

		//
		// Summary:
		//     MD5 value in Base64 format to be used by the recipient to check if the stream
		//     is corrupted.
		[MessageHeader(MustUnderstand = true)]
		public string Md5Hash;

		//
		// Summary:
		//     Actual byte length of the media content.
		[MessageHeader(MustUnderstand = true)]
		public long MediaSizeBytes;

		//
		// Summary:
		//     Represents if the media is supplimentary data (like a thumbnail) or the media
		//     container data (like a video or image).
		[MessageHeader(MustUnderstand = true)]
		public MediaTypeFlavor MediaFlavor;

		//
		// Summary:
		//     Complete content of the media file in a Stream.
		[MessageBodyMember(Order = 1)]
		public Stream MediaStream;
		#endregion

		#region Non Serializables
		/// <summary>
		/// Not marked as header or body, so these values stay local and are not sent.
		/// </summary>
		public bool IsThumbnail
				{
				get;
				set;
				}
		public bool IsPrimaryMedia
				{
				get;
				set;
				}
		#endregion
		#region Dispose

		private bool disposed;

		/// <summary>
		/// MediaDetails is created up front so callers and ToString can set or read its fields
		/// without a null check.
		/// </summary>
		public MediaTransferRequestMessage()
				: base()
				{
				MediaDetails = new MediaMetadata();
				}

		/// <summary>
		/// Closes the stream only on explicit Dispose, not from the finalizer; Close errors are
		/// ignored and the field is cleared.
		/// </summary>
		protected override void Dispose(bool disposing)
				{
				if (!this.disposed)
						{
						// If disposing equals true, dispose all managed
						// and unmanaged resources.
						if (disposing)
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
								}

						// Note disposing has been done.
						disposed = true;
						}
				}
		#endregion
		}
	}
