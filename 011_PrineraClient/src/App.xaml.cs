using System;
using System.IO;
using System.Windows;
using Prinera.Client.FeatureManagement.Abstraction;
using Prinera.Client.Model;
using Prinera.Client.Partner;
using Prinera.Client.Utilities;
using Prinera.ClientServerShared.ClientServiceConnectionManager;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;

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
            ExtensionManager.Instance.Init();
            AppComposer.Resolve<IClientFeatureManager>().EnableFeatures();
            var address = settings.GetValue<string>("PRINERA_SERVER_BASE_ADDRESS");
            AppComposer.Resolve<IServiceConnectionManager>().Initialize(string.IsNullOrEmpty(address) ? ServerEnvironmentType.Production : ServerEnvironmentType.Custom, address);
            var instrumentation = AppComposer.Resolve<IInstrumentation>();
            instrumentation.LoadFile(Path.Combine(settings.UserWorkingDirectory, "Prinera.run"));
            instrumentation.StartNewSession();
            UpdateManager.Initialize();
            // One process for the screen and one for each of up to three webcams.
            RecordingPool.Create(4, settings.UserWorkingDirectory, settings.GetValue<string>("MEDIA_STORAGE_LOCATION"));
            DataMigration.PerformDataMigration();
            MainWindow = composer.GetMainWindow();
            MainWindow.Show();
        }
    }
}
