/*
 * Declares the WCF contract for client authentication. It covers registering and unregistering
 * clients, validating a token, and registering partner users. Users sign in by email and password
 * or by an encrypted OAuth access token. Other operations fetch OAuth parameters for an enterprise
 * name and request password help. Each result is wrapped in ServiceResponse or
 * SimpleServiceResponse, and Ping comes from the inherited IPingableService.
 */
using System.ServiceModel;
using Prinera.ClientServerShared.ServiceResponse;

namespace Prinera.ClientServerShared.ClientAuthenticationService
{
	[ServiceContract(Namespace = "http://www.prinera.com/services/namespace/IClientAuthenticationService")]
	public interface IClientAuthenticationService : IPingableService
	{
		[OperationContract]
		ServiceResponse<RegistrationResponse> Register(ClientAuthenticationData clientAuthenticationData);

		[OperationContract]
		SimpleServiceResponse Unregister(ClientAuthenticationData clientAuthenticationData);

		[OperationContract]
		ServiceResponse<bool> ValidateUser(AuthorizationToken authorizationToken);

		/// <summary>
		/// Register a partner user and get its authentication token.
		/// </summary>
		[OperationContract]
		ServiceResponse<UserRegisterResponse> RegisterUser(UserRegisterRequest userRegisterRequest);

		[OperationContract]
		ServiceResponse<SigninResponse> SignUser(SigninRequest signinRequest);

		[OperationContract]
		ServiceResponse<OAuthParametersResponse> OAuthParameters(string enterpriseName);

		[OperationContract]
		ServiceResponse<OAuthSignInResponse> OAuthSignUser(OAuthSignInRequest oAuthSignInRequest);

		[OperationContract]
		SimpleServiceResponse ForgotPassword(ForgotPasswordRequest forgotPasswordRequest);
	}
}
