/*
 * Extends the media response with the full metadata object as one more mandatory header.
 */
using Prinera.ClientServerShared.MediaService.DataContracts;
using System.ServiceModel;

namespace Prinera.ClientServerShared.MediaService.MessageContracts
	{
	[MessageContract]
	public class MediaMetadataResponseMessage : MediaResponseMessage
			{
		/// <summary>
		/// media meta data object
		/// </summary>
		[MessageHeader(MustUnderstand = true)]
		public MediaMetadata MediaDetails;
		}
	}
