/*
 * Carries the user name, password hash and registration cookie id that Register and Unregister
 * receive. Deriving from AuthorizationToken lets an instance stand wherever a token is accepted.
 */
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.ClientAuthenticationService
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/ClientAuthenticationData")]
	public class ClientAuthenticationData : AuthorizationToken
	{
		public ClientAuthenticationData() { }

		[DataMember]
		public string UserName
		{
			get;
			set;
		}

		[DataMember]
		public string PasswordHash
		{
			get;
			set;
		}

		[DataMember]
		public string RegistrationCookieId
		{
			get;
			set;
		}
	}
}
