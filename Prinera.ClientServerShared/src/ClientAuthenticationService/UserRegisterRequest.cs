/*
 * Carries a new user's name, email, confirmation email and password for RegisterUser.
 */
using System.Runtime.Serialization;
using System.Web;

namespace Prinera.ClientServerShared.ClientAuthenticationService
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/UserRegisterRequest")]
	public class UserRegisterRequest
	{
		[DataMember]
		public string Name
		{
			get;
			set;
		}

		[DataMember]
		public string Email
		{
			get;
			set;
		}

		[DataMember]
		public string ConfirmEmail
		{
			get;
			set;
		}

		[DataMember]
		public string Password
		{
			get;
			set;
		}

		/// <summary>
		/// Cookie and RegistrationFromClient lack DataMember, so they stay with the local object
		/// and are not serialized.
		/// </summary>
		public HttpCookie Cookie
		{
			get;
			set;
		}

		public bool RegistrationFromClient
		{
			get;
			set;
		}
	}
}
