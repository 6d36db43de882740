using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Microsoft.Practices.Unity;
using Prinera.Client.FeatureManagement.Abstraction;
using Prinera.Client.Model;
using Prinera.Client.Partner;
using Prinera.Client.Utilities;
using Prinera.ClientServerShared.ClientServiceConnectionManager;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Interfaces.Authentication;
using Prinera.Client.ViewModel;
using Prinera.Client.Views;

namespace Prinera.Client
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var composer = new AppComposer(e.Args);
            var settings = AppSettings.Instance;
            settings.UserWorkingDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Prinera");
            AppComposer.Resolve<ILogger>().Initialize(settings.UserWorkingDirectory);
            settings.CheckProfileSettings();
            settings["IXNELIX_LOGIN_URL"] = Client.Properties.Settings.Default.IxnelixLoginPageUrl;
            ExtensionManager.Instance.Init();
            // The profile's partner values go to the partner's config manager, registered by Init.
            if (settings.HasActiveProfile())
                settings.LoadProfileData();
            AppComposer.Resolve<IClientFeatureManager>().EnableFeatures();
            var address = settings.GetValue<string>("PRINERA_SERVER_BASE_ADDRESS");
            AppComposer.Resolve<IServiceConnectionManager>().Initialize(string.IsNullOrEmpty(address) ? ServerEnvironmentType.Production : ServerEnvironmentType.Custom, address);
            settings["PRINERA_LOGIN_URI"] = string.Format(Client.Properties.Settings.Default.PrineraLoginPageUrl, AppComposer.Resolve<IServiceConnectionManager>().GetWebsiteBaseUri().TrimEnd('/'));
            var security = AppComposer.Resolve<ISecurityManager>();
            if (!security.Initialize(out var securityError, settings.GetValue<string>("PRINERA_AUTH_COOKIE"), settings.GetValue<string>(AppKeys.UserAuthData)))
                AppComposer.Resolve<ILogger>().LogError("Security", securityError);
            var instrumentation = AppComposer.Resolve<IInstrumentation>();
            instrumentation.LoadFile(Path.Combine(settings.UserWorkingDirectory, "Prinera.run"));
            instrumentation.StartNewSession();
            UpdateManager.Initialize();
            // One process for the screen and one for each of up to three webcams.
            RecordingPool.Create(4, settings.UserWorkingDirectory, settings.GetValue<string>("MEDIA_STORAGE_LOCATION"));
            DataMigration.PerformDataMigration();
            var mainWindow = composer.GetMainWindow();
            // The stored profile, or a sign-in link the program was started with; else the partner's sign-in window.
            if (SignedIn(AppComposer.Resolve<IAuthenticateUser>().Authenticate()))
            {
                MainWindow = mainWindow;
                MainWindow.Show();
                return;
            }
            Action<AuthenticationBlob> callback = blob =>
            {
                if (!SignedIn(blob))
                    return;
                var signIn = MainWindow;
                MainWindow = mainWindow;
                MainWindow.Show();
                signIn.Close();
            };
            MainWindow = (Window)AppComposer.Resolve(MainViewModel.Current.GetTargetView(ViewNavigationId.AuthenticationView), new ParameterOverrides { { "callback", callback } });
            MainWindow.Show();
        }

        /// <summary>
        /// Keeps what a sign-in hands back in the user's profile and makes that profile the active one.
        /// </summary>
        private static bool SignedIn(AuthenticationBlob blob)
        {
            var settings = AppSettings.Instance;
            settings[AppKeys.AuthenticationType] = blob.Result.ToString();
            if (blob.Result != AuthenticationResult.Success && blob.Result != AuthenticationResult.Open)
                return false;
            foreach (var pair in blob.AuthData ?? new KeyValuePair<string, object>[0])
                settings[pair.Key] = pair.Value;
            settings.Save();
            settings.SetActiveProfile();
            return true;
        }
    }
}
