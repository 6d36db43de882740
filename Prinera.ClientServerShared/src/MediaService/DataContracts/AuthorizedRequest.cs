/*
 * Base data contract that gives each derived request a serialized authorization token field.
 */
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.MediaService.DataContracts
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/AuthorizedRequest")]
	public class AuthorizedRequest
	{
		[DataMember]
		public AuthorizationToken AuthorizationToken;
	}
}
