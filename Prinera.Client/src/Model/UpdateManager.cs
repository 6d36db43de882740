/*
 * Manages self-updates through the Instance created by Initialize, but only for the
 * PersonalCapture app type. On startup it deletes any leftover Temp.msi. It then treats an
 * existing Update.msi as ready, or starts the update monitor, whose callback downloads the package
 * and then calls OnUpdateDownloaded. That marks the update ready and starts a 20-second timer. A
 * tick installs only when the app is on a passive screen, nothing is uploading or recording, and
 * the user has been idle for at least IdleTime seconds. Installing renames Update.msi to Temp.msi,
 * saves a notice flag and starts the updater process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Prinera.Client.Model.Upload;
using Prinera.ClientServerShared;
using Prinera.Contracts;
using Prinera.Contracts.Deployment;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Interfaces.Info;
using Prinera.Contracts.Interfaces.Updates;
using Prinera.Utilities.PInvoke;
using Visibility = System.Windows.Visibility;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Timers;

namespace Prinera.Client.Model
{
    public class UpdateManager
    {
        private const string UpdateFolderName = "ApplicationUpdater";
        private const string SetupFilename = "Update.msi";
        private const string TempFilename = "Temp.msi";
        /// <summary>
        /// In seconds; compared with the idle time that CheckLastInputTime computes.
        /// </summary>
        private const int IdleTime = 120;

        private readonly IAppUpdateMonitor _monitor;
        private readonly UpdateDetails _updateDetails;
        private readonly string _appDirectory;
        private readonly string _updateDirectory;
        private readonly string _partner;
        private readonly ILogger _logger;

        /// <summary>
        /// A System.Timers.Timer, so its Elapsed handler runs on a thread-pool thread, not the UI
        /// thread.
        /// </summary>
        private Timer _idleTimer;

        public static UpdateManager Instance { get; set; }

        public static void Initialize()
        {
            Instance = new UpdateManager();
        }

        public bool IsUpdateReady { get; private set; }
        public bool SystemIdle { get; private set; }
        /// <summary>
        /// Evaluated on every read, so each timer tick sees the current upload state.
        /// </summary>
        public bool UploadInProgress { get { return UploadManager.Instance.OnGoingUploads().Any(); } }
        /// <summary>
        /// Set by other code; while true, a tick never installs.
        /// </summary>
        public bool RecordingInProgress { get; set; }
        public bool InPassiveScreen { get; set; }

        private UpdateManager()
        {
            _logger = AppComposer.Resolve<ILogger>();

            IsUpdateReady = false;
            SystemIdle = false;
            RecordingInProgress = false;
            InPassiveScreen = false;

            _updateDetails = new UpdateDetails
            {
                MajorVersion = ProductAssemblyInfo.MajorVersionDigit,
                MinorVersion = ProductAssemblyInfo.MinorVersionDigit,
                BuildVersion = ProductAssemblyInfo.BuildVersionDigit,
                OperatingSystem = OSVersionInfo.Name
            };

            _appDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            _updateDirectory = Path.Combine(_appDirectory, UpdateFolderName);
            _partner = AppComposer.Resolve<IInformation>().ExtensionInfo().Partner;

            var appType = new DeploymentSettings().ApplicationType;

            // Only the PersonalCapture app type checks for updates. Other types never start the monitor
            // or the idle timer.
            if (appType == AppType.PersonalCapture)
            {
                if (Directory.Exists(_updateDirectory))
                {
                    // Temp.msi is the name an update gets just before the updater is started, so a
                    // copy found at startup is left over from an earlier install.
                    var tempFile = Path.Combine(_updateDirectory, TempFilename);
                    if (File.Exists(tempFile)) { File.Delete(tempFile); }
                }

                // A package that is already downloaded skips the monitor entirely. In that case
                // _monitor stays null and OnUpdateAvailabele is never called.
                if (File.Exists(Path.Combine(_updateDirectory, SetupFilename)))
                {
                    _logger.Log("UpdateManager - Previously downloaded update pending. Will apply when time comes");
                    OnUpdateDownloaded();
                }
                else
                {
                    _monitor = AppComposer.Resolve<IAppUpdateMonitor>();

                    if (_monitor != null)
                    {
                        _monitor.StartMonitoring(_updateDetails, OnUpdateAvailabele);
                    }
                    else
                    {
                        _logger.Log("UpdateManager - Warning! No update monitor!");
                    }
                }
            }
        }

        private void OnUpdateAvailabele()
        {
            // Url and Hash are not set in this class. They are read from the same UpdateDetails
            // instance that was passed to StartMonitoring, and without both no download starts.
            if (string.IsNullOrEmpty(_updateDetails.Url) || string.IsNullOrEmpty(_updateDetails.Hash)) return;

            _logger.Log("UpdateManager - Monitor has indicated that an update is available");

            // Download target is ApplicationUpdater\Update.msi, the same path the constructor
            // checks on the next start.
            _updateDetails.DownloadFolder = _updateDirectory;
            _updateDetails.LocalFilename = SetupFilename;
           

            _monitor.DownloadUpdate(_updateDetails, OnUpdateDownloaded);
        }

        /// <summary>
        /// Reached either from the constructor, for a pending package, or from the monitor after a
        /// download.
        /// </summary>
        private void OnUpdateDownloaded()
        {
            _logger.Log("UpdateManager - Update is downloaded and ready");

            IsUpdateReady = true;
            SetupIdleCheck();
        }

        private void CheckLastInputTime()
        {
            var idleTime = 0;

            var lastInputInfo =
                new User32.LASTINPUTINFO
                {
                    cbSize = Marshal.SizeOf(typeof(User32.LASTINPUTINFO)),
                    dwTime = 0
                };


            if (User32.GetLastInputInfo(ref lastInputInfo))
            {
                // GetLastInputInfo returns the tick count of the last input, so this difference is
                // milliseconds since input. If the call fails, idleTime stays 0 and the system
                // counts as not idle.
                idleTime = Environment.TickCount - lastInputInfo.dwTime;
            }

            // Integer division to whole seconds: TickCount 500000 and dwTime 370000 give 130000
            // ms, which is 130 s. That is at least 120, so SystemIdle becomes true.
            if (idleTime != 0) { idleTime = idleTime / 1000; }

            int elapsedSeconds = idleTime;

            SystemIdle = elapsedSeconds >= IdleTime;
        }

        private void SetupIdleCheck()
        {
            // Checks every 20 seconds; each call creates a new timer.
            _idleTimer = new Timer(20000);

            _idleTimer.Elapsed += (sender, args) =>
            {
                // Cheap state checks come first, and the input time is read only when the app is
                // otherwise free to install.
                if (!IsUpdateReady ||
                    !InPassiveScreen ||
                    UploadInProgress ||
                    RecordingInProgress)
                    return;

                CheckLastInputTime();

                if (!SystemIdle) return;

                // Apply now.
                _logger.Log("UpdateManager - Will install update now");

                // Stopping here prevents later ticks from starting the install again.
                _idleTimer.Stop();

                var setupFile = Path.Combine(_updateDirectory, SetupFilename);
                var tempFile = Path.Combine(_updateDirectory, TempFilename);

                // Renames the package so that Update.msi no longer exists, and the updater is
                // pointed at Temp.msi, which the next startup deletes.
                File.Move(setupFile, tempFile);

                var updaterProcess = new Process
                {
                    StartInfo =
                    {
                        FileName = Path.Combine(_appDirectory, "PrineraUpdaterV2.exe"),
                        Arguments = "/msi:Temp.msi /partner:" + (_partner == "Galrotia" ? "Mirorex" : _partner)
                    }
                };

                // Saved before the updater starts, so the flag is already on disk if the app is
                // replaced.
                AppSettings.Instance["APP_SHOW_UPDATE_NOTICE"] = true;
                AppSettings.Instance.Save();

                // With a debugger attached, only the launch is skipped; the rename and the saved
                // flag above have already taken effect.
                if (Debugger.IsAttached)
                {
                    _logger.Log("UpdateManager - Will ignore update - Code: DBG01");
                }
                else
                {
                    updaterProcess.Start();
                }
            };

            _idleTimer.Start();
        }
    }
}
