/*
 * OAuth sign-in reply that adds no members to SigninResponse, so it carries the same cookie id.
 */
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.ClientAuthenticationService
{
    [DataContract]
    public class OAuthSignInResponse : SigninResponse
    {
        public OAuthSignInResponse()
        {
        }
    }
}
