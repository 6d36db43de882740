/*
 * Authorized request naming one media item by Guid, used to fetch or delete its metadata.
 */
using System;
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.MediaService.DataContracts
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/MediaMetadataRequest")]
    public class MediaMetadataRequest : AuthorizedRequest
	{
		[DataMember]
		public Guid MediaId;
	}
}
