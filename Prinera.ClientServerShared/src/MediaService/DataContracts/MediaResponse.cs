/*
 * Reply pairing a media id with its access URI; ToString joins the two with a space.
 */
using System;
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.MediaService.DataContracts 
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/MediaResponse")]
	public class MediaResponse
	{
		public MediaResponse()
		{
			// Each new instance gets a fresh random Guid, which deserialization replaces with the
			// received value.
			this.MediaId = Guid.NewGuid();
		}

		[DataMember]
		public Guid MediaId;

		[DataMember]
		public Uri MediaAccessUri;

		public override string ToString()
		{
			return string.Format("{0} {1}", MediaId, MediaAccessUri);
		}
	}
}
