/*
 * Reply for RegisterUser that extends SimpleServiceResponse with a cookie id. SigninResponse and
 * OAuthSignInResponse inherit it unchanged.
 */
using System.Runtime.Serialization;
using Prinera.ClientServerShared.ServiceResponse;

namespace Prinera.ClientServerShared.ClientAuthenticationService
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/UserRegisterResponse")]
	public class UserRegisterResponse: SimpleServiceResponse
	{
		[DataMember]
		public string CookieId
		{
			get;
			set;
		}
	}
}
