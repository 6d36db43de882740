/*
 * Maps each host contract to this extension's implementation in the shared DependencyInjector, so
 * that when the host asks for an uploader, info, authentication, configuration, metadata, logo,
 * video template or update monitor, it gets this partner's types.
 */
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Interfaces.AppConfig;
using Prinera.Contracts.Interfaces.Authentication;
using Prinera.Contracts.Interfaces.Info;
using Prinera.Contracts.Interfaces.MediaUploads;
using Prinera.Contracts.Interfaces.Updates;
using Prinera.Contracts.Utilities;
using PartnerExtensions.Ixnelix.AppConfig;
using PartnerExtensions.Ixnelix.Authentication;
using PartnerExtensions.Ixnelix.HttpUploader;
using PartnerExtensions.Ixnelix.Info;

namespace PartnerExtensions.Ixnelix
{
    public class Registration : IRegistration
    {
        /// <summary>
        /// Registers eight interfaces, one implementation each; these mappings must be in place
        /// before the host resolves any of these interfaces.
        /// </summary>
        public void RegisterDependencies()
        {
            DependencyInjector.RegisterType<IUploader, Uploader>();
            DependencyInjector.RegisterType<IInformation, IxnelixExtensionInfo>();
            DependencyInjector.RegisterType<IAuthenticateUser, AuthenticationHelper>();
            DependencyInjector.RegisterType<IConfigManager, ConfigurationManager>();
            DependencyInjector.RegisterType<IMetadataDecorator, MetadataDecorator>();
            DependencyInjector.RegisterType<ILogoManager, LogoManager>();
            DependencyInjector.RegisterType<IVideoTemplates, DefaultPartnerVideoTemplates>();
            DependencyInjector.RegisterType<IAppUpdateMonitor, AppUpdateMonitor>();
           
        }
    }
}
