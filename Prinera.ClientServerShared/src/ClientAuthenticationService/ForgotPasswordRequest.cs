/*
 * Holds the one email address that the ForgotPassword operation receives, as a serialized data
 * contract.
 */
using System.Runtime.Serialization;
using System.Web;

namespace Prinera.ClientServerShared.ClientAuthenticationService
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/ForgotPasswordRequest")]
	public class ForgotPasswordRequest
	{
		[DataMember]
		public string Email
		{
			get;
			set;
		}
	}
}
