/*
 * Pairs the MediaId inherited from MediaMetadataRequest with new metadata for EditMediaMetadata.
 * It uses that base's contract namespace.
 */
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.MediaService.DataContracts
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/MediaMetadataRequest")]
	public class EditMediaRequest : MediaMetadataRequest
	{
		[DataMember]
		public MediaMetadata MediaDetails;
	}
}
