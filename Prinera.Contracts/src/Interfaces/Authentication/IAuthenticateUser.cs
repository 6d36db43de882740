/*
 * Contract for setting up, running and ending user authentication, with Authenticate returning an
 * AuthenticationBlob.
 */
namespace Prinera.Contracts.Interfaces.Authentication
{
    public interface IAuthenticateUser
    {
        void Init();
        AuthenticationBlob Authenticate();
        void Logout();
    }
}
