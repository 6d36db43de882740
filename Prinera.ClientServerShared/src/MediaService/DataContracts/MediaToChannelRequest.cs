/*
 * Names one media item by Guid together with an array of long channel ids, plus the inherited
 * authorization token.
 */
using System;
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.MediaService.DataContracts 
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/MediaToChannelRequest")]
	public class MediaToChannelRequest: AuthorizedRequest
	{
		[DataMember]
		public Guid MediaId;

		[DataMember]
		public long[] ChannelIdList;
	}

}
