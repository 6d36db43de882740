/*
 * Exposes a logo location as a read-only URI string.
 */
namespace Prinera.Contracts.Interfaces
{
    public interface ILogoManager
    {
        string LogoUri { get; }
    }
}
