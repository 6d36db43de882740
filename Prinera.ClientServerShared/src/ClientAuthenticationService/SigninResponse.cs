/*
 * Sign-in reply that reuses UserRegisterResponse unchanged, so callers get the same cookie id.
 */
using System.Runtime.Serialization;
using Prinera.ClientServerShared.ServiceResponse;

namespace Prinera.ClientServerShared.ClientAuthenticationService
{
	[DataContract]
	public class SigninResponse : UserRegisterResponse
	{
		public SigninResponse()
		{
		}
	}
}
