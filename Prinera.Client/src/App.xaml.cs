/*
 * Starts the client when WPF calls OnStartup. It first sends any unhandled exception, whether from
 * the UI thread or another thread, to a fatal error window, then runs Start. In Start the order
 * matters: composer, working directory and logger, profile and extensions, features, server
 * connection, security, usage tracking, recording pool and data migration all come before any
 * window. An exception from Start, or a failed security check, is logged and shown in an
 * initialization error window, and the program then shuts down. SignedIn handles both a stored
 * profile at start and the sign-in window's callback, and the main window is shown only after it
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.Views;
using Prinera.Client.Views.ErrorView;
using Prinera.Utilities.Localization;

namespace Prinera.Client
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            DispatcherUnhandledException += (sender, args) =>
            {
                // Marked handled so WPF does not end the process before the error window is shown;
                // ShowFatalError ends it itself.
                args.Handled = true;
                ShowFatalError(args.Exception);
            };
            // Exceptions from other threads arrive off the UI thread, so the window is shown
            // through the dispatcher, and Invoke holds the failing thread until the dialog closes.
            AppDomain.CurrentDomain.UnhandledException += (sender, args) => Dispatcher.Invoke(() => ShowFatalError((Exception)args.ExceptionObject));
            try
            {
                Start(e);
            }
            catch (Exception exception)
            {
                AppComposer.Resolve<ILogger>().LogError("Start", exception);
                ShowInitializationError(exception.Message);
            }
        }

        private void Start(StartupEventArgs e)
        {
            var composer = new AppComposer(e.Args);
            var settings = AppSettings.Instance;
            // The logger, the usage file and the recording pool all work under this folder in
            // local application data.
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
            // An empty or missing server address selects the production server, and any other
            // value is used as a custom server.
            AppComposer.Resolve<IServiceConnectionManager>().Initialize(string.IsNullOrEmpty(address) ? ServerEnvironmentType.Production : ServerEnvironmentType.Custom, address);
            // Trailing slashes are trimmed from the website base before it fills in the sign-in
            // page format.
            settings["PRINERA_LOGIN_URI"] = string.Format(Client.Properties.Settings.Default.PrineraLoginPageUrl, AppComposer.Resolve<IServiceConnectionManager>().GetWebsiteBaseUri().TrimEnd('/'));
            var security = AppComposer.Resolve<ISecurityManager>();
            // Initialize reports a failure through its out error; the program then stops here with
            // no main window, and ShowInitializationError shuts it down.
            if (!security.Initialize(out var securityError, settings.GetValue<string>("PRINERA_AUTH_COOKIE"), settings.GetValue<string>(AppKeys.UserAuthData)))
            {
                AppComposer.Resolve<ILogger>().LogError("Security", securityError);
                ShowInitializationError(securityError.Message);
                return;
            }
            var instrumentation = AppComposer.Resolve<IInstrumentation>();
            var instrumentationFile = Path.Combine(settings.UserWorkingDirectory, "Prinera.run");
            instrumentation.LoadFile(instrumentationFile);
            instrumentation.StartNewSession();
            // The usage goes out when the program ends, waiting as the sign-out does, and is then kept.
            Exit += (sender, args) =>
            {
                // WaitOne waits up to 60 seconds for the upload and its result is ignored, so the
                // usage is saved locally whether or not the upload finished.
                instrumentation.Upload().WaitOne(60000);
                instrumentation.Save(instrumentationFile);
            };
            UpdateManager.Initialize();
            // One process for the screen and one for each of up to three webcams.
            RecordingPool.Create(4, settings.UserWorkingDirectory, settings.GetValue<string>("MEDIA_STORAGE_LOCATION"));
            DataMigration.PerformDataMigration();
            // Created up front but shown only once sign-in succeeds on one of the two paths below.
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
                // A failed sign-in leaves the sign-in window open for another try.
                if (!SignedIn(blob))
                    return;
                // The main window is shown before the sign-in window closes, so an open window
                // always remains and MainWindow already points at the new one.
                var signIn = MainWindow;
                MainWindow = mainWindow;
                MainWindow.Show();
                signIn.Close();
            };
            // The sign-in view is found through the navigation target and receives the callback as
            // its constructor parameter named callback.
            MainWindow = (Window)AppComposer.Resolve(MainViewModel.Current.GetTargetView(ViewNavigationId.AuthenticationView), new ParameterOverrides { { "callback", callback } });
            MainWindow.Show();
        }

        /// <summary>
        /// Keeps what a sign-in hands back in the user's profile and makes that profile the active one.
        /// </summary>
        private static bool SignedIn(AuthenticationBlob blob)
        {
            var settings = AppSettings.Instance;
            // The result is recorded even when the sign-in failed.
            settings[AppKeys.AuthenticationType] = blob.Result.ToString();
            // Open counts as signed in, as Success does.
            if (blob.Result != AuthenticationResult.Success && blob.Result != AuthenticationResult.Open)
                return false;
            // A returning user's stored profile is loaded first, so the sign-in only updates it.
            var user = blob.AuthData?.FirstOrDefault(pair => pair.Key == AppKeys.UserEmail).Value as string;
            // user is null when AuthData is null or has no UserEmail key, since FirstOrDefault
            // then yields an empty pair; in that case the current settings take the new values.
            if (user != null && settings.UserProfileExists(user))
                settings.LoadProfileData(user);
            // Values from the sign-in then overwrite those of the loaded profile, and a null
            // AuthData copies nothing.
            foreach (var pair in blob.AuthData ?? new KeyValuePair<string, object>[0])
                settings[pair.Key] = pair.Value;
            settings.Save();
            // The profile is saved before it is made active.
            settings.SetActiveProfile();
            return true;
        }

        /// <summary>
        /// An exception nothing else caught: logged, shown with its crash report, then the program ends.
        /// </summary>
        private void ShowFatalError(Exception exception)
        {
            AppComposer.Resolve<ILogger>().LogError(LocalizationManager.GetValue("S_AppDispatcherUnhandledText"), exception);
            var window = AppComposer.Resolve<FatalErrorWindow>();
            window.ViewModel.Exception = exception;
            // A crash report is always requested, with the full exception text as its details.
            window.ViewModel.CrashDump = true;
            window.ViewModel.ErrorDetails = exception.ToString();
            window.ShowDialog();
            // Shutdown runs only after the modal dialog is closed.
            Shutdown();
        }

        private void ShowInitializationError(string message)
        {
            var viewModel = AppComposer.Resolve<IInitializationErrorViewModel>();
            viewModel.ErrorMessage = message;
            // Modal, so Shutdown waits until the user closes the error window.
            new InitializationErrorWindow { DataContext = viewModel }.ShowDialog();
            Shutdown();
        }
    }
}
