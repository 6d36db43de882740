/*
 * Turns on the client's features; start-up calls it after the active profile is loaded.
 */
namespace Prinera.Client.FeatureManagement.Abstraction
{
    public interface IClientFeatureManager
    {
        void EnableFeatures();
    }
}
