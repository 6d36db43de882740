/*
 * Gives Unity a parameterless constructor, marked for injection, for resolving the shared client
 * authentication proxy.
 */
using Prinera.ClientServerShared.ServiceClient.Proxy;
using Microsoft.Practices.Unity;

namespace Prinera.Client.ViewModel.MediaManager
{
    public class AuthenticationProxy : ClientAuthenticationServiceProxy
    {
        [InjectionConstructor]
        public AuthenticationProxy()
        {
        }
    }
}
