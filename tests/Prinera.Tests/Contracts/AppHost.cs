/*
 * Does its setup in a static constructor that runs once, when the class is first used, rooted in a
 * new temporary folder. The nested classes answer deployment, information, config and sign-in
 * calls with fixed values and no server, and WithNoProfiles lets tests reset profile state before
 * they start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Practices.Unity;
using Prinera.Contracts;
using Prinera.Contracts.Deployment;
using Prinera.Contracts.Instrumentation;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Interfaces.AppConfig;
using Prinera.Contracts.Interfaces.Authentication;
using Prinera.Contracts.Interfaces.Info;
using Prinera.Contracts.Utilities;
using Prinera.Logger;
using Xunit;

namespace Prinera.Tests.Contracts
{
    /// <summary>Registers what AppSettings and the loggers resolve, as AppComposer (011) and the partner's Registration (012) do, and sets the user working directory.</summary>
    public static class AppHost
    {
        /// <summary>
        /// A GUID suffix keeps each run's logs, profiles, media and downloads in their own
        /// temporary folder.
        /// </summary>
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "prinera-tests-" + Guid.NewGuid().ToString("N"));
        public static string ProfileFile => Path.Combine(Dir, "ProfileSettings.xml");

        static AppHost()
        {
            DependencyInjector.RegisterType<IDeploymentSettings, Deployment>();
            // ILogger and IInstrumentation have a container-controlled lifetime, so every resolve
            // returns one shared instance, which is why the logger initialized on Dir below is the
            // one all tests use.
            DependencyInjector.RegisterType<ILogger, FileLogger>(new ContainerControlledLifetimeManager());
            DependencyInjector.RegisterType<IDiagnosticLogger, DiagnosticLogger>();
            DependencyInjector.RegisterType<IInstrumentation, InstrumentationLogger>(new ContainerControlledLifetimeManager());
            DependencyInjector.RegisterType<IInformation, Info>();
            DependencyInjector.RegisterType<IConfigManager, Config>();
            DependencyInjector.RegisterType<IAuthenticateUser, SignIn>();
            DependencyInjector.Resolve<ILogger>().Initialize(Dir);
            AppSettings.Instance.UserWorkingDirectory = Dir;
        }

        public static AppSettings Settings => AppSettings.Instance;
        public static ILogger Logger => DependencyInjector.Resolve<ILogger>();

        /// <summary>
        /// File.Delete does not throw when the file is already gone, so this always runs
        /// CheckProfileSettings with no profile file present and then hands back the shared
        /// settings.
        /// </summary>
        public static AppSettings WithNoProfiles()
        {
            File.Delete(ProfileFile);
            Settings.CheckProfileSettings();
            return Settings;
        }

        class Deployment : IDeploymentSettings
        {
            public string ExtensionLibrary => "PartnerExtensions.Ixnelix.dll";
            public string ResourceLibrary => "Ixnelix.Resources";
            public AppType ApplicationType => AppType.PersonalCapture;
            public PartnerNames Partner => PartnerNames.Ixnelix;
        }

        class Info : IInformation
        {
            public void Init() { }
            public ExtensionInfo ExtensionInfo() => new ExtensionInfo { Partner = "Ixnelix", APIVersion = 1 };
        }

        class Config : IConfigManager
        {
            public void Init() { }
            public void DeSerialize(IEnumerable<KeyValuePair<string, string>> rawSettings) { foreach (var x in rawSettings) Settings[x.Key] = x.Value; }
            /// <summary>
            /// DeSerialize copies every pair it receives into AppSettings, while Serialize hands
            /// back only the service URL key for saving.
            /// </summary>
            public IEnumerable<KeyValuePair<string, string>> Serialize() => new[] { new KeyValuePair<string, string>("IXNELIX_SVC_URL", Settings.GetValue<string>("IXNELIX_SVC_URL")) };
        }

        class SignIn : IAuthenticateUser
        {
            public void Init() { }
            /// <summary>
            /// Returns no blob; PartnerTests expect the loaded plug-in to replace this registration
            /// with its own helper.
            /// </summary>
            public AuthenticationBlob Authenticate() => null;
            public void Logout() { }
        }
    }

    /// <summary>
    /// Classes marked Collection("App") join this collection, so xUnit runs them one after another
    /// over the shared folder and settings.
    /// </summary>
    [CollectionDefinition("App")]
    public class AppCollection { }
}
