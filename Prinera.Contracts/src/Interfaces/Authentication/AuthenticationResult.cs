/*
 * Outcomes that an authentication attempt can report.
 */
namespace Prinera.Contracts.Interfaces.Authentication
{
    public enum AuthenticationResult
    {
        Success,
        Failed,
        Explicit,
        Open
    }
}
