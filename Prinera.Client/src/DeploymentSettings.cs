/*
 * Supplies deployment settings as constants assigned in the constructor: an extension library file
 * name, a resource library name, the application type and the partner, all read-only to callers
 * through private setters.
 */
using Prinera.Contracts.Deployment;

namespace Prinera.Client
{
    /// <summary>
    /// Fixed settings for the Ixnelix installed edition; nothing here reads configuration.
    /// </summary>
    public class DeploymentSettings : IDeploymentSettings
    {
        public DeploymentSettings()
        {
            ExtensionLibrary = "PartnerExtensions.Ixnelix.dll";
            ResourceLibrary = "Ixnelix.Resources";
            ApplicationType = AppType.PersonalCapture;
            Partner = PartnerNames.Ixnelix;
        }

        public string ExtensionLibrary { get; private set; }
        public string ResourceLibrary { get; private set; }
        public AppType ApplicationType { get; private set; }
        public PartnerNames Partner { get; private set; }
    }
}
