using Microsoft.Win32;
using Prinera.Contracts.Instrumentation;

namespace Prinera.Utilities.OS
{
    /// <summary>
    /// Checks for the software that PowerPoint recording needs; message tells what was found.
    /// </summary>
    public static class SoftwareManager
    {
        public static bool IsPowerPointInstalled(out string message)
        {
            var version = new SoftwareInfo().MsPptVersion;
            message = string.IsNullOrEmpty(version) ? "PowerPoint not found" : "PowerPoint " + version;
            return !string.IsNullOrEmpty(version);
        }

        /// <summary>
        /// The Visual Studio Tools for Office 4 runtime sets Install = 1 under its setup key.
        /// </summary>
        public static bool IsVstoInstalled(out string message)
        {
            message = "VSTO runtime not found";
            foreach (var view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (var key = hklm.OpenSubKey(@"SOFTWARE\Microsoft\VSTO Runtime Setup\v4R"))
                {
                    if (key != null && (key.GetValue("Install") as int? ?? 0) == 1)
                    {
                        message = "VSTO runtime " + key.GetValue("Version");
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
