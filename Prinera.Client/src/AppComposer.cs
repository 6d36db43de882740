/*
 * Builds the application's dependency-injection container and exposes it through static resolve
 * helpers. The constructor stores the shared injector in a static field, keeps the command-line
 * arguments and then registers each interface-to-implementation mapping in Compose. An AppComposer
 * must therefore be constructed before any static member is used; until then the static field is
 * null, and ComposerInstance or Resolve throws. Registrations with
 * ContainerControlledLifetimeManager yield one shared instance per container, the others a new
 * object on each resolve, and GetMainWindow builds the window with its dependencies from these
 * mappings.
 */
using Prinera.ClientServerShared.ClientAuthenticationService;
using Prinera.ClientServerShared.ClientDiagnosticService;
using Prinera.ClientServerShared.ClientServiceConnectionManager;
using Prinera.ClientServerShared.MediaService;
using Prinera.ClientServerShared.ProductService;
using Prinera.ClientServerShared.ServiceClient.MediaTransferManager;
using Prinera.ClientServerShared.ServiceClient.Proxy;
using Prinera.Client.FeatureManagement;
using Prinera.Client.FeatureManagement.Abstraction;
using Prinera.Client.ViewModel;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.MediaManager;
using Prinera.Contracts.Deployment;
using Prinera.Contracts.Instrumentation;
using Prinera.Contracts.Interfaces;
using Prinera.DI;
using Prinera.Logger;
using Prinera.RemoteStorage;
using Prinera.Security;
using Prinera.Updater.Shared.Updater;
using Prinera.Updater.Shared.Updater.Interfaces;
using Prinera.UI.Core;
using Prinera.UI.Core.MediaManager;
using System;
using Microsoft.Practices.Unity;
using System.Windows;
using Prinera.Client.Views;
using Prinera.Client.Utilities;

namespace Prinera.Client
{
    public class AppComposer
    {
        /// <summary>
        /// Static so the static Resolve helpers can reach it; it is assigned only in the
        /// constructor.
        /// </summary>
        private static Injector _injector;

        public AppComposer(string[] cmdLineArgs)
        {
            _injector = Injector.Instance;
            CmdLineArgs = cmdLineArgs;

            // Compose runs last, after the injector is set, because it reads
            // _injector.ComposerInstance.
            this.Compose();
        }

        public static IUnityContainer ComposerInstance => _injector.ComposerInstance;

        public string[] CmdLineArgs { get; private set; }

        public Window GetMainWindow()
        {
            // MainWindow is a concrete type with no registration here; Unity builds it and fills
            // its constructor parameters from the mappings registered in Compose.
            return ComposerInstance.Resolve<MainWindow>();
        }

        /// <summary>
        /// Unlike the other overloads, this goes through the injector rather than the container
        /// directly, passing overrides that replace chosen constructor arguments for this one
        /// resolve.
        /// </summary>
        public static object Resolve(Type type, ParameterOverrides parameterOverrides)
        {
            return _injector.Resolve(type, parameterOverrides);
        }

        public static T Resolve<T>()
        {
            return ComposerInstance.Resolve<T>();
        }

        public static object Resolve(Type type)
        {
            // Resolves the unnamed registration (a null name), as with Resolve<T>.
            return ComposerInstance.Resolve(type, (string)null);
        }


        protected void Compose()
        {
            var containerInstance = _injector.ComposerInstance;
            containerInstance.RegisterType<IDeviceDetectionHelper, DeviceDetectionHelper>();
            containerInstance.RegisterType<IDeploymentSettings, DeploymentSettings>();
            containerInstance.RegisterType<IDiagnosticLogger, DiagnosticLogger>();
            containerInstance.RegisterType<IClientDiagnosticServiceProxyREST, ClientDiagnosticServiceProxyREST>();
            containerInstance.RegisterType<IApplicationUpdater, ApplicationUpdater>();
            // One instance per container: each resolve of IMainViewModel returns the same object.
            containerInstance.RegisterType<IMainViewModel, MainViewModel>(new ContainerControlledLifetimeManager());
            containerInstance.RegisterType<IMediaPlayerClient, MediaPlayerClient>();
            containerInstance.RegisterType<IMediaController, MediaController>(new ContainerControlledLifetimeManager());
            containerInstance.RegisterType<IMediaTransferManager, MediaTransferDirector>(new ContainerControlledLifetimeManager());
            containerInstance.RegisterType<IMediaTransferService, MediaTransferServiceClient>();
            containerInstance.RegisterType<IMediaMetadataService, MediaMetadataServiceClient>(new ContainerControlledLifetimeManager());
            containerInstance.RegisterType<IClientAuthenticationService, AuthenticationProxy>();
            containerInstance.RegisterType<IServiceConnectionManager, ConnectionUriDirector>(new ContainerControlledLifetimeManager());
            containerInstance.RegisterType<IRemoteStorage, AmazonS3Storage>();
            containerInstance.RegisterType<IProductService, ProductServiceClient>();
            containerInstance.RegisterType<IModalControlViewModel, ModalControlViewModel>();
            containerInstance.RegisterType<IFatalErrorViewModel, FatalErrorViewModel>();
            containerInstance.RegisterType<IInitializationErrorViewModel, InitializationErrorViewModel>();
            containerInstance.RegisterType<ILogger, FileLogger>(new ContainerControlledLifetimeManager());
            containerInstance.RegisterType<IInstrumentation, InstrumentationLogger>(new ContainerControlledLifetimeManager());
            containerInstance.RegisterType<IClientFeatureManager, ClientFeatureManager>(new ContainerControlledLifetimeManager());
            containerInstance.RegisterType<IConnectionSettingsViewModel, ConnectionSettingsViewModel>();
            // The security manager is built by hand with a factory delegate for the product
            // service proxy, then registered as an instance so the container hands out this same
            // object.
            var securityManager = new SecurityManager(WebServiceProxyHelper.GetProductServiceProxy);
            containerInstance.RegisterInstance<ISecurityManager>(securityManager);
            // The metadata updater receives that same securityManager directly, so it shares the
            // instance the container returns for ISecurityManager.
            containerInstance.RegisterInstance<IUpdateMetadata>(new MediaMetadataUpdater(WebServiceProxyHelper.GetMediaMetadataService, securityManager));

           
        }
    }
}
