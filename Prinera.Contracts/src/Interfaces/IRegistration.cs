/*
 * Single hook for registering dependencies.
 */
namespace Prinera.Contracts.Interfaces
{
    public interface IRegistration
    {
        void RegisterDependencies();
    }
}
