/*
 * Carries the encrypted OAuth access token that OAuthSignUser receives. The class only holds the
 * string and never decrypts it.
 */
using System.Runtime.Serialization;
using System.Web;

namespace Prinera.ClientServerShared.ClientAuthenticationService
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/OAuthSignInRequest")]
	public class OAuthSignInRequest
	{
		[DataMember]
		public string EncryptedAccessToken
		{
			get;
			set;
		}
	}
}
