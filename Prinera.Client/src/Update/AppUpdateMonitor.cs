/*
 * Starts and stops watching for application updates through an injected IApplicationUpdater. Start
 * picks the update service URI, reads the partner name from the extension info, hooks the
 * updater's events, and starts watching with the executable's folder as the update root. An update
 * is skipped while the main view model reports recording, and a started update sets and saves the
 * APP_SHOW_UPDATE_NOTICE setting. Stop only asks the updater to end its watch.
 */
using Prinera.Client.ViewModel;
using Prinera.ClientServerShared.ClientServiceConnectionManager;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Interfaces.Info;
using Prinera.Updater.Shared.Updater;
using Prinera.Updater.Shared.Updater.Interfaces;
using System.IO;
using System.Reflection;

namespace Prinera.Client.Update
{
    public class AppUpdateMonitor
    {
        private readonly IApplicationUpdater _appUpdater;
        private readonly IInformation _information;

        #region [ Public Methods ]
        public AppUpdateMonitor(
            IApplicationUpdater appUpdater,
            IInformation information)
        {
            _appUpdater = appUpdater;
            _information = information;
        }

        public void Start()
        {
            string serviceUri = GetUpdateServiceUri();

            ExtensionInfo extension = _information.ExtensionInfo();
            string partner = extension.Partner;

            _appUpdater.SoftwareUpdateStarted += (sender, args) =>
                SetUpdateNotice(true);

            _appUpdater.SoftwareUpdateAboutToStart += (sender, args) =>
            {
                // Checked at the moment each update is about to start, so an update is skipped
                // whenever recording is in progress then.
                args.SkipSoftwareUpdate = MainViewModel.Current.MediaControllerInstance.IsCurrentlyRecording;
            };

            var updatesXrootFolderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            _appUpdater.StartWatchFor(serviceUri, updatesXrootFolderPath, partner);
        }

        public void Stop()
        {
            _appUpdater.StopWatch();
        }
        #endregion

        #region [ Private Methods ]
        #region [ UpdateNoticeShown ]
        private static void SetUpdateNotice(bool status)
        {
            AppComposer.Resolve<ILogger>().Log("Update Notice: " + status);
            AppSettings.Instance["APP_SHOW_UPDATE_NOTICE"] = status;
            // Saved immediately so the notice flag is persisted and not only held in memory.
            AppSettings.Instance.Save();
        }
        #endregion

        #region [ GetUpdateUrl ]
        private static string GetUpdateServiceUri()
        {
            // The Ixnelix partner is always sent to a fixed Custom endpoint instead of the
            // configured environment, so switching environments does not redirect its updates.
            if (AppComposer.Resolve<IInformation>().ExtensionInfo().Partner == "Ixnelix")
            {
                // A new director set to the Custom environment with a fixed endpoint, independent
                // of the shared connection manager.
                var cnMgr = new ConnectionUriDirector();
                var connectionEndPoints = "https://www.vendor.example";

                cnMgr.Initialize(ServerEnvironmentType.Custom, connectionEndPoints);
                var webServiceUri = cnMgr.GetWebServiceUri(
                     WebServiceType.ClientUpdates,
                     WebServiceProtocol.REST,
                     false);
                return webServiceUri;
            }
            else
            {
                // Every other partner uses the container's shared connection manager, so the URI
                // follows its configured environment.
                var connMgr = AppComposer.Resolve<IServiceConnectionManager>();
                var webServiceUri = connMgr.GetWebServiceUri(
                    WebServiceType.ClientUpdates,
                    WebServiceProtocol.REST,
                    false);
                return webServiceUri;
            }
        }
        #endregion
        #endregion
    }
}
