/*
 * Carries the email and password that SignUser receives.
 */
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.ClientAuthenticationService
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/SigninRequest")]
	public class SigninRequest
	{
		[DataMember]
		public string Email { get; set; }

		[DataMember]
		public string Password { get; set; }

		/// <summary>
		/// Has no DataMember attribute, so the data-contract serializer leaves it out of messages.
		/// </summary>
		public string LoginName { get; set; }
	}
}
