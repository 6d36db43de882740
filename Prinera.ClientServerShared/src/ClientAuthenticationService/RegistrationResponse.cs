using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.ClientAuthenticationService
{
    [DataContract(Namespace = "http://www.prinera.com/services/namespace/RegistrationResponse")]
	public class RegistrationResponse
	{
        public RegistrationResponse()
        { 
        }

		/// <summary>
		/// Data blob to be sent back and forth between client and server. This blob is needed for all requests to the server.
		/// </summary>
		[DataMember]
		public string AuthenticationBlob
		{
			get;
			set;
		}

		/// <summary>
		/// Client id to be sent outside of the authentication blob for mobile devices
		/// </summary>
		[DataMember]
		public string UserId
		{
			get;
			set;
		}
	}
}
