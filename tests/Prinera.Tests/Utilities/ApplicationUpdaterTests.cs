/*
 * Runs ApplicationUpdater against a LocalServer acting as the update service and checks what
 * happens to the downloaded installer. Check serves update information announcing version 4.71.0
 * with the given hash and an installer location on the same server. It starts watching, triggers
 * the private CheckForUpdates by reflection and spins up to 10 seconds on the test's condition. A
 * matching hash must leave the installer in place with the idle-time timer set and
 * IsUpdateReadyToInstall true; a wrong hash must remove the file and leave the update check timer
 * set.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Prinera.ClientServerShared.ClientUpdateService;
using Prinera.ClientServerShared.Utilities;
using Prinera.ClientServerShared.Utilities.Encryption;
using Prinera.Tests.Contracts;
using Prinera.Tests.Shared;
using Prinera.Updater.Shared.Updater;
using Prinera.Utilities.PInvoke;
using Xunit;

namespace Prinera.Tests.Utilities
{
    [Collection("App")]
    public class ApplicationUpdaterTests
    {
        /// <summary>
        /// The installer body served; the matching test announces its MD5, so the downloaded file
        /// hashes correctly.
        /// </summary>
        const string Installer = "new installer";

        /// <summary>Runs one update check against a local update service announcing an installer with the given hash.</summary>
        static void Check(string announcedHash, Func<ApplicationUpdater, string, LocalServer, bool> until)
        {
            _ = AppHost.Settings;
            string url = null;
            // Every path except the installer gets the update information. url is still null when
            // the lambda is created; it is read at request time, after being set from server.Url.
            using (var server = new LocalServer(path => path == "/Ixnelix.msi" ? Installer : Serialization.SerializeXMLWithContractSerializer<ClientUpdateInformation>(
                new ClientUpdateInformation { NewClientVersion = "4.71.0", ClientUpdateBinaryMD5Hash = announcedHash, ClientUpdateBinaryLocationUri = url + "/Ixnelix.msi" }, out _)))
            {
                url = server.Url;
                // A new application folder per run, so a file left by an earlier run cannot
                // satisfy the condition.
                var app = Directory.CreateDirectory(Path.Combine(AppHost.Dir, "App" + Guid.NewGuid().ToString("N"))).FullName;
                var updater = new ApplicationUpdater();
                updater.StartWatchFor(server.Url, app, "Ixnelix");
                try
                {
                    // The first check runs on a 30 s timer; run it now.
                    typeof(ApplicationUpdater).GetMethod("CheckForUpdates", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(updater, new object[] { null });
                    var msi = Path.Combine(app, "ApplicationUpdater", "Ixnelix.QuickSetup.msi");
                    Assert.True(SpinWait.SpinUntil(() => until(updater, msi, server), 10000));
                    // Uri.AbsolutePath escapes the operating system name the way the request path
                    // does, so names with spaces still match; the first request must be the update
                    // query for version 4.70.0.
                    Assert.Equal(new Uri(server.Url + "/installer/clientupdate/" + OSVersionInfo.Name + "/4.70.0").AbsolutePath, server.Requests[0].Path);
                }
                finally
                {
                    // Runs even when an assertion fails, before the server is disposed.
                    updater.StopWatch();
                }
            }
        }

        /// <summary>
        /// True once the installer path has been requested; the request list is read under its
        /// lock.
        /// </summary>
        static bool Requested(LocalServer server) { lock (server.Requests) return server.Requests.Any(r => r.Path == "/Ixnelix.msi"); }

        [Fact]
        public void AnAnnouncedInstallerWithItsHashIsDownloadedAndKept()
        {
            // Passes once the idle-time timer exists, the kept file holds the served text and the
            // updater reports itself ready.
            Check(MD5HashHelper.GetStringHash(Installer), (updater, msi, server) =>
                typeof(ApplicationUpdater).GetField("_idleTimeTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(updater) != null
                && File.ReadAllText(msi) == Installer && updater.IsUpdateReadyToInstall);
        }

        [Fact]
        public void AnInstallerNotMatchingTheHashIsDeleted()
        {
            // and the periodic check runs again
            Check("0123456789abcdef0123456789abcdef", (updater, msi, server) => Requested(server) && !File.Exists(msi)
                && typeof(ApplicationUpdater).GetField("_updateCheckTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(updater) != null);
        }
    }
}
