/*
 * Returns a user's channels with an error slot, and the array is serialized under the member name
 * Channels rather than ChannelArray.
 */
using Prinera.ClientServerShared.ServiceResponse;
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.MediaService.DataContracts
	{
	[DataContract(Namespace = "http://www.mediaportal.example/services/namespace/ChannelListResponse")]
	public class ChannelListResponse
			{
		[DataMember()]
		public int UserId;

		[DataMember(Name = "Channels")]
		public ChannelDetailsREST[] ChannelArray;

		[DataMember()]
		public ServiceError ReturnError;
		}
	}
