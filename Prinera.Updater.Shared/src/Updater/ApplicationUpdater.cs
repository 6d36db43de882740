/*
 * Keeps an installed client up to date by polling a REST update service, downloading a
 * partner-specific MSI into an ApplicationUpdater subfolder, checking its MD5 hash, and launching
 * an external updater executable on it once the user is idle. Control runs from StartWatchFor
 * through the update-check timer to CheckForUpdates and the download, then to
 * OnInstallerDownloadCompleted. From there it goes through the idle timer to GetLastInputTime, the
 * IdleTime setter and InstallNewMSI. The update timer is stopped while a check runs and restarted
 * when nothing new is offered or the download fails or fails verification; the idle timer starts
 * only after a verified download. Subscribers can veto installation through
 * SoftwareUpdateAboutToStart.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;

using Prinera.ClientServerShared;
using Prinera.ClientServerShared.ClientUpdateService;
using Prinera.ClientServerShared.ServiceClient;
using Prinera.ClientServerShared.Utilities.Encryption;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Utilities;
using Prinera.Updater.Shared.Updater.Interfaces;
using Prinera.Utilities;
using Prinera.Utilities.Localization;
using Prinera.Utilities.Networking.Downloader;
using Prinera.Utilities.PInvoke;

namespace Prinera.Updater.Shared.Updater
{
    public class ApplicationUpdater : IApplicationUpdater
    {
        #region events
        /// <summary>
        /// Raised before the updater process is launched; a handler may set SkipSoftwareUpdate to
        /// cancel the launch.
        /// </summary>
        public event EventHandler<SoftwareUpdateAboutToStartEventArgs> SoftwareUpdateAboutToStart;
        /// <summary>
        /// Raised after the veto check and just before the updater process is started.
        /// </summary>
        public event EventHandler<EventArgs> SoftwareUpdateStarted;
        #endregion events

        public ApplicationUpdater()
        {
            // Resolves the logger once; all later logging goes through this field, except the
            // error path in InstallNewMSI, which resolves it again.
            _logger = DependencyInjector.Resolve<ILogger>();
        }

        #region private members

        /// <summary>
        /// Periods in seconds, multiplied by 1000 where the timers are built; idle time must exceed
        /// IdleTimePeriodCheckSec, not just equal it, to count as idle.
        /// </summary>
        private const int UpdateCheckFrequencySec = 30;
        private const int IdleStateCheckFrequencySec = 20;
        private const int IdleTimePeriodCheckSec = 15;

        private const string AppUpdaterFolderName = "ApplicationUpdater";
        /// <summary>
        /// The external updater must sit directly in the application folder, or InstallNewMSI
        /// deletes the downloaded MSI instead of launching.
        /// </summary>
        private const string PrineraUpdater = "PrineraUpdaterV2.exe";

        private string PartnerName { get; set; }

        /// <summary>
        /// For partner "P1" this gives "P1.QuickSetup.msi", so each partner downloads and installs
        /// its own MSI name.
        /// </summary>
        public string MsiName { get { return string.Format("{0}.QuickSetup.msi", PartnerName); } }

        private string ApplicationPath { get; set; }

        private string UpdateServiceUri { get; set; }

        private string DownloadedUpdateFilePath
        {
            // For application path C:\App and partner P1 this resolves to
            // C:\App\ApplicationUpdater\P1.QuickSetup.msi.
            get { return Path.Combine(ApplicationPath, AppUpdaterFolderName + Path.DirectorySeparatorChar + MsiName); }
        }

        private bool IsUpdateReadyToBeApplied
        {
            // True whenever the file exists, so an MSI left from an earlier run also counts as
            // ready.
            get { return File.Exists(DownloadedUpdateFilePath); }
        }

        private Timer _idleTimeTimer;
        private Timer _updateCheckTimer;

        private ClientUpdateInformation _clientUpdateInfo;

        /// <summary>
        /// Holds the previous idle state so installation is tried only on the change from active to
        /// idle, not on every idle tick.
        /// </summary>
        private bool _computerIsIdle;
        private int _idleTime;
        private int IdleTime
        {
            // With idle checks every 20 s, a last input 18 s ago gives 18 > 15 and starts an
            // install attempt. Exactly 15 counts as active. Both timers are stopped in the finally
            // block whether or not the install launched, so no further polling happens after that
            // attempt.
            set
            {
                _idleTime = value;
                if (_idleTime > IdleTimePeriodCheckSec)
                {
                    if (!_computerIsIdle)
                    {
                        try
                        {
                            if (!InstallNewMSI()) return;
                        }
                        finally
                        {
                            StopWatch();
                        }
                    }

                    _computerIsIdle = true;
                }
                else
                {
                    _computerIsIdle = false;
                }
            }
        }

        /// <summary>
        /// The service is not asked to deliver a build while it keeps reporting this hash; a failed
        /// download clears it, but a hash mismatch after download leaves it set.
        /// </summary>
        private string _lastUpdaterFileMd5Hash;
        private ILogger _logger;

        #endregion

        #region public methods

        public bool IsUpdateReadyToInstall
        {
            get { return IsUpdateReadyToBeApplied; }
        }

        /// <summary>
        /// Must run before the timers fire, since all paths and the REST URL are built from these
        /// values; it creates the ApplicationUpdater folder so the downloader has a target
        /// directory.
        /// </summary>
        private void Initialize(string updateServiceUri, string application, string partner)
        {
            _logger.Log(" Update Service Uri: " + updateServiceUri);

            UpdateServiceUri = updateServiceUri;
            ApplicationPath = application;
            PartnerName = partner;

            const string appUpdaterFolderName = AppUpdaterFolderName;
            var updaterPathtoCreate = Path.Combine(ApplicationPath, appUpdaterFolderName);
            if (!Directory.Exists(updaterPathtoCreate))
            {
                Directory.CreateDirectory(updaterPathtoCreate);
            }
        }

        /// <summary>
        /// Installs an already downloaded MSI at once if present, then starts polling whether or
        /// not that launch happened; the first poll comes 30 seconds later.
        /// </summary>
        public void StartWatchFor(string downloadUri, string application, string partner)
        {
            Initialize(downloadUri, application, partner);
            if (IsUpdateReadyToBeApplied)
            {
                ApplyUpdate();
            }

            StartUpdateCheckTimer();
        }

        /// <summary>
        /// Called by the IdleTime setter after every install attempt, so watching ends until
        /// StartWatchFor runs again.
        /// </summary>
        public void StopWatch()
        {
            StopIdleTimeTimer();
            StopUpdateCheckTimer();
        }

        public bool ApplyUpdate()
        {
            return InstallNewMSI();
        }

        #endregion

        #region private methods

        private void CheckForIdleTime(object state)
        {
            GetLastInputTime();
        }

        /// <summary>
        /// Stops its own timer first so a slow service call or download is not overlapped by
        /// further ticks. The timer restarts here only when no installer URL comes back, otherwise
        /// from OnInstallerDownloadCompleted.
        /// </summary>
        private void CheckForUpdates(object state)
        {
            _logger.Log(" Update Service Uri: " + UpdateServiceUri);
            StopUpdateCheckTimer();

            var msiUrl = GetInstallerUrl();
            _logger.Log(" MSI Url: " + msiUrl);

            if (!string.IsNullOrEmpty(msiUrl))
            {
                var downloader = new WebDownloader();
                // Same file that DownloadedUpdateFilePath and CheckMD5Hash read.
                var downloadingLocation = Path.Combine(ApplicationPath, AppUpdaterFolderName, MsiName);
                downloader.Initialize(downloadingLocation);
                downloader.Download(msiUrl);
                downloader.DownloadComplete += OnInstallerDownloadCompleted;
            }
            else
            {
                StartUpdateCheckTimer();
            }
        }

        /// <summary>
        /// Decides the next stage: a verified download moves on to idle watching, a mismatch
        /// deletes the file and resumes polling, and a failed download resumes polling.
        /// </summary>
        private void OnInstallerDownloadCompleted(object sender, DownloadCompleteEventArgs eventArg)
        {
            if (eventArg.IsDownloadComplete)
            {
                var isMd5Matched = CheckMD5Hash();
                if (!isMd5Matched)
                {
                    File.Delete(DownloadedUpdateFilePath);
                    StartUpdateCheckTimer();
                    return;
                }

                // The update-check timer stays stopped here, so from now on only idle polling
                // runs.
                _idleTimeTimer = new Timer(CheckForIdleTime, this, IdleStateCheckFrequencySec * 1000, IdleStateCheckFrequencySec * 1000);
            }
            else
            {
                // Forgetting the hash lets the next poll offer and download the same build again.
                _lastUpdaterFileMd5Hash = null;
                StartUpdateCheckTimer();
            }
        }

        /// <summary>
        /// Subtracts the last input tick from Environment.TickCount, both in milliseconds, then
        /// converts to whole seconds. For example, 125000 minus 107000 gives 18000 ms, or 18 s. If
        /// GetLastInputInfo fails the value stays 0, which counts as active.
        /// </summary>
        private void GetLastInputTime()
        {
            int idleTime = 0;
            var lastInputInfo = new User32.LASTINPUTINFO();
            // GetLastInputInfo needs cbSize set to the structure size before the call.
            lastInputInfo.cbSize = Marshal.SizeOf(lastInputInfo);
            lastInputInfo.dwTime = 0;

            if (User32.GetLastInputInfo(ref lastInputInfo))
            {
                idleTime = Environment.TickCount - lastInputInfo.dwTime;
            }

            if (idleTime != 0)
            {
                idleTime = idleTime / 1000;
            }

            IdleTime = idleTime;
        }

        /// <summary>
        /// Returns null when the service throws, returns nothing, lacks a location or hash, or
        /// repeats the recorded hash. Exceptions are logged and turned into null, so the caller
        /// just resumes polling.
        /// </summary>
        private string GetInstallerUrl()
        {
            string installerUrl = null;

            try
            {
                var mediaFileSeparator = LocalizationManager.GetValue("MediaFileSeparatorChar");
                // Joins the major, minor and build digits with a separator taken from
                // localization.
                var appVersionInfo = ProductAssemblyInfo.MajorVersionDigit + mediaFileSeparator + ProductAssemblyInfo.MinorVersionDigit + mediaFileSeparator + ProductAssemblyInfo.BuildVersionDigit;
                // Fills the settings template's four placeholders with the service URI, OS name,
                // version string and partner name, in that order.
                var restServiceUri = string.Format(Properties.Settings.Default.F_ApplicationUpdaterServiceRESTAddress, UpdateServiceUri, OSVersionInfo.Name, appVersionInfo, PartnerName);
                _logger.Log("ServiceUri: " + restServiceUri);
                var proxy = new ServiceProxyBaseREST<Type, ClientUpdateInformation>(restServiceUri);
                // Kept in a field because CheckMD5Hash later compares the downloaded file with
                // this response's hash.
                _clientUpdateInfo = proxy.GetServiceResponsePayloadObject(LocalizationManager.GetValue("S_GetText"), null, LocalizationManager.GetValue("S_XmlText"));

                if (_clientUpdateInfo != null)
                {
                    _logger.Log(" ClientUpdateInfo.ClientUpdateBinaryLocationUri " + _clientUpdateInfo.ClientUpdateBinaryLocationUri);
                    _logger.Log(" ClientUpdateInfo.ClientUpdateBinaryMD5Hash " + _clientUpdateInfo.ClientUpdateBinaryMD5Hash);
                    _logger.Log(" ClientUpdateInfo.NewClientVersion " + _clientUpdateInfo.NewClientVersion);
                    if ((!string.IsNullOrEmpty(_clientUpdateInfo.ClientUpdateBinaryLocationUri)) &&
                       (!string.IsNullOrEmpty(_clientUpdateInfo.ClientUpdateBinaryMD5Hash) &&
                       _clientUpdateInfo.ClientUpdateBinaryMD5Hash != _lastUpdaterFileMd5Hash))
                    {
                        installerUrl = _clientUpdateInfo.ClientUpdateBinaryLocationUri;
                        // Recording the hash now keeps later polls from downloading this build
                        // again.
                        _lastUpdaterFileMd5Hash = _clientUpdateInfo.ClientUpdateBinaryMD5Hash;
                    }
                }
                else
                {
                    _logger.Log(" _clientUpdateInfo is null ");
                }
            }
            catch (Exception exception)
            {
                _logger.LogError("Exception when getting update URL", exception);
                return null;
            }

            return installerUrl;
        }

        /// <summary>
        /// Returns true only when the MSI and the updater executable both exist, no subscriber
        /// vetoes, and the process starts.
        /// </summary>
        private bool InstallNewMSI()
        {
            _logger.Log("InstallNewMSI(): IsUpdateReadyToBeApplied: " + IsUpdateReadyToBeApplied);
            var installationStarted = false;

            if (IsUpdateReadyToBeApplied)
            {
                var setupFileName = Path.Combine(ApplicationPath, PrineraUpdater);
                var fileExists = File.Exists(setupFileName);
                _logger.Log("setupFileName: " + setupFileName + " exists: " + fileExists);

                if (fileExists)
                {
                    try
                    {
                        var eventArgs = new SoftwareUpdateAboutToStartEventArgs();
                        OnSoftwareUpdateAboutToStart(eventArgs);
                        _logger.Log("SkipSoftwareUpdate: " + eventArgs.SkipSoftwareUpdate);
                        // On a veto the MSI is kept on disk, so a later StartWatchFor can still
                        // install it.
                        if (eventArgs.SkipSoftwareUpdate) return false;

                        var updateProcess = new System.Diagnostics.Process { StartInfo = { FileName = setupFileName, Arguments = "/msi:" + MsiName + " /partner:" + PartnerName } };
                        // Raised before Start, so subscribers are notified even if Start then
                        // throws and the catch deletes the MSI.
                        OnSoftwareUpdateStarted();

                        _logger.Log("UpdateProcess start: " + updateProcess.StartInfo.FileName);

                        updateProcess.Start();
                        installationStarted = true;
                    }
                    catch (Exception e)
                    {
                        DependencyInjector.Resolve<ILogger>().LogError("Exception in InstallNewMSI", e);
                        File.Delete(DownloadedUpdateFilePath);
                        return false;
                    }

                    return installationStarted;
                }
            }

            // Reached when the MSI or the updater executable is missing; any downloaded MSI is
            // removed.
            File.Delete(DownloadedUpdateFilePath);
            return false;
        }

        /// <summary>
        /// True only when the service gave a hash, the MSI exists, and its MD5 string matches
        /// ignoring case; otherwise the caller deletes the file.
        /// </summary>
        private bool CheckMD5Hash()
        {
            var result = false;
            if (_clientUpdateInfo != null && !string.IsNullOrEmpty(_clientUpdateInfo.ClientUpdateBinaryMD5Hash))
            {
                var clientUpdateBinaryMd5String = _clientUpdateInfo.ClientUpdateBinaryMD5Hash;

                if (IsUpdateReadyToBeApplied)
                {
                    var downloadedBinaryMd5String = MD5HashHelper.GetFileHash(Path.Combine(ApplicationPath, AppUpdaterFolderName + "/" + MsiName));
                    _logger.Log("downloadedBinaryMD5Hash: " + downloadedBinaryMd5String + " _clientUpdateInfo.ClientUpdateBinaryMD5Hash:" + _clientUpdateInfo.ClientUpdateBinaryMD5Hash);

                    if (string.Compare(clientUpdateBinaryMd5String, downloadedBinaryMd5String, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        private void StopIdleTimeTimer()
        {
            // Disposes and clears the field, so a second call finds null and does nothing more.
            if (_idleTimeTimer != null)
            {
                _idleTimeTimer.Dispose();
            }
            _idleTimeTimer = null;
        }

        private void StartUpdateCheckTimer()
        {
            // First tick 30 s after creation, then every 30 s; callbacks run on thread-pool
            // threads.
            _updateCheckTimer = new Timer(CheckForUpdates, this, UpdateCheckFrequencySec * 1000, UpdateCheckFrequencySec * 1000);
        }

        private void StopUpdateCheckTimer()
        {
            // Disposes and clears the field, so CheckForUpdates can stop it before restarting it
            // later.
            if (_updateCheckTimer != null)
            {
                _updateCheckTimer.Dispose();
            }
            _updateCheckTimer = null;
        }

        private void OnSoftwareUpdateStarted()
        {
            // Raises the event only when a handler is attached.
            if (SoftwareUpdateStarted != null) { SoftwareUpdateStarted(this, EventArgs.Empty); }
        }

        private void OnSoftwareUpdateAboutToStart(SoftwareUpdateAboutToStartEventArgs eventArg)
        {
            // Handlers receive the same args object, so a SkipSoftwareUpdate set here is what
            // InstallNewMSI reads afterwards.
            if (SoftwareUpdateAboutToStart != null) { SoftwareUpdateAboutToStart(this, eventArg); }
        }
        #endregion
    }
}
