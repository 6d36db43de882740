/*
 * Client-side wrapper for the authentication service: each IClientAuthenticationService method
 * forwards to the Proxy channel supplied by ServiceProxyBase and returns the service's response
 * unchanged. Register, Unregister and ValidateUser first run ArgumentHelper checks on the argument
 * and its identity fields, while the user, sign-in, OAuth and password calls pass their requests
 * through without local checks. The constructors differ only in the address and transfer mode they
 * hand to the base class. The class also implements IPingableService, so callers can use Ping to
 * test reachability.
 */
using System;
using Prinera.ClientServerShared.ClientAuthenticationService;
using Prinera.ClientServerShared.ServiceResponse;
using Prinera.ClientServerShared.Utilities;
using System.ServiceModel;

namespace Prinera.ClientServerShared.ServiceClient.Proxy
{
    public class ClientAuthenticationServiceProxy : ServiceProxyBase<Prinera.ClientServerShared.ClientAuthenticationService.IClientAuthenticationService>, Prinera.ClientServerShared.ClientAuthenticationService.IClientAuthenticationService, IPingableService
    {
        public ClientAuthenticationServiceProxy()
            : base(string.Empty)
        {
        }

        public ClientAuthenticationServiceProxy(string serviceAddress)
            :   base(serviceAddress)
        {
        }

        /// <summary>
        /// The transfer mode is passed through to the base class, which lets a caller choose
        /// between buffered and streamed WCF transfer for this client.
        /// </summary>
        public ClientAuthenticationServiceProxy(string serviceAddress, TransferMode transferMode)
            : base(serviceAddress, transferMode)
        {
        }

        public SimpleServiceResponse Ping(string pingContext)
        {
            // Forwarded without checks; the ping context reaches the service as given.
            return Proxy.Ping(pingContext);
        }

        public ServiceResponse<RegistrationResponse> Register(ClientAuthenticationData clientAuthenticationData)
        {
            // All five checks run before the remote call, so a request with a missing member is
            // rejected by ArgumentHelper before anything is sent.
            ArgumentHelper.CheckNotNull<ClientAuthenticationData>("clientAuthenticationData", clientAuthenticationData);
            ArgumentHelper.CheckNotNull<Guid>("clientAuthenticationData.ClientId", clientAuthenticationData.ClientId);
            ArgumentHelper.CheckNotNull<string>("clientAuthenticationData.ClientCertPublicKey", clientAuthenticationData.ClientCertPublicKey);
            ArgumentHelper.CheckNotNull<byte[]>("clientAuthenticationData.ClientCertSignature", clientAuthenticationData.ClientCertSignature);
            ArgumentHelper.CheckNotNull<Guid>("clientAuthenticationData.RequestId", clientAuthenticationData.RequestId);

            return Proxy.Register(clientAuthenticationData);
        }

        public SimpleServiceResponse Unregister(ClientAuthenticationData clientAuthenticationData)
        {
            // Unregister applies the same field checks as Register before forwarding the request.
            ArgumentHelper.CheckNotNull<ClientAuthenticationData>("clientAuthenticationData", clientAuthenticationData);
            ArgumentHelper.CheckNotNull<Guid>("clientAuthenticationData.ClientId", clientAuthenticationData.ClientId);
            ArgumentHelper.CheckNotNull<string>("clientAuthenticationData.ClientCertPublicKey", clientAuthenticationData.ClientCertPublicKey);
            ArgumentHelper.CheckNotNull<byte[]>("clientAuthenticationData.ClientCertSignature", clientAuthenticationData.ClientCertSignature);
            ArgumentHelper.CheckNotNull<Guid>("clientAuthenticationData.RequestId", clientAuthenticationData.RequestId);

            return Proxy.Unregister(clientAuthenticationData);
        }

        public ServiceResponse<bool> ValidateUser(AuthorizationToken authorizationToken)
        {
            // ValidateUser applies the same five checks to the token's matching fields before
            // forwarding it.
            ArgumentHelper.CheckNotNull<AuthorizationToken>("clientAuthenticationData", authorizationToken);
            ArgumentHelper.CheckNotNull<Guid>("clientAuthenticationData.ClientId", authorizationToken.ClientId);
            ArgumentHelper.CheckNotNull<string>("clientAuthenticationData.ClientCertPublicKey", authorizationToken.ClientCertPublicKey);
            ArgumentHelper.CheckNotNull<byte[]>("clientAuthenticationData.ClientCertSignature", authorizationToken.ClientCertSignature);
            ArgumentHelper.CheckNotNull<Guid>("clientAuthenticationData.RequestId", authorizationToken.RequestId);

            return Proxy.ValidateUser(authorizationToken);
        }

        public ServiceResponse<UserRegisterResponse> RegisterUser(UserRegisterRequest userRegisterRequest)
        {
            // The remaining calls do no local validation, so a null request is handed straight to
            // the channel and any error comes from there.
            return Proxy.RegisterUser(userRegisterRequest);
        }

        public ServiceResponse<SigninResponse> SignUser(SigninRequest signinRequest)
        {
            return Proxy.SignUser(signinRequest);
        }

        public ServiceResponse<OAuthSignInResponse> OAuthSignUser(OAuthSignInRequest oAuthSignInRequest)
        {
            return Proxy.OAuthSignUser(oAuthSignInRequest);
        }


        public ServiceResponse<OAuthParametersResponse> OAuthParameters(string enterpriseName)
        {
            return Proxy.OAuthParameters(enterpriseName);
        }

        public SimpleServiceResponse ForgotPassword(ForgotPasswordRequest forgotPasswordRequest)
        {
            return Proxy.ForgotPassword(forgotPasswordRequest);
        }


    }
}
