/*
 * Reply giving a recording session's Guid and access URI; ToString joins the two with a space.
 */
using System;
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.MediaService.DataContracts 
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/RecordingSessionResponse")]
	public class RecordingSessionResponse
	{
		public RecordingSessionResponse()
		{
			// Each instance gets a fresh random Guid unless deserialization overwrites it.
			this.RecordingSessionId = Guid.NewGuid();
		}

		[DataMember]
		public Guid RecordingSessionId;

		[DataMember]
		public Uri RecordingSessionAccessUri;

		public override string ToString()
		{
			return string.Format("{0} {1}", RecordingSessionId, RecordingSessionAccessUri);
		}
	}
}
