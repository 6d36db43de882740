/*
 * Gives the OAuth server URL and resource id for an enterprise. It derives from
 * SimpleServiceResponse, so an instance is also a plain service reply.
 */
using System.Runtime.Serialization;
using Prinera.ClientServerShared.ServiceResponse;

namespace Prinera.ClientServerShared.ClientAuthenticationService
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/OAuthParametersResponse")]
	public class OAuthParametersResponse : SimpleServiceResponse
	{
		[DataMember]
		public string OAuthServerUrl
		{
			get;
			set;
		}

		[DataMember]
		public string ResourceId
		{
			get;
			set;
		}
	}
}
