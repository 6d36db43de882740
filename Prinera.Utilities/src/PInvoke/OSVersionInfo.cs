/*
 * Maps the NT major and minor version to a Windows name.
 */
using System;

namespace Prinera.Utilities.PInvoke
{
    public static class OSVersionInfo
    {
        /// <summary>
        /// The name of the operating system, e.g. "Windows 7"; other systems give their version string.
        /// </summary>
        public static string Name
        {
            get
            {
                var os = Environment.OSVersion;
                if (os.Platform != PlatformID.Win32NT) return os.VersionString;
                // Major times ten plus minor gives one key per version. For example, 6.1 gives 61
                // and 10.0 gives 100.
                switch (os.Version.Major * 10 + os.Version.Minor)
                {
                    case 51: return "Windows XP";
                    case 60: return "Windows Vista";
                    case 61: return "Windows 7";
                    case 62: return "Windows 8";
                    case 63: return "Windows 8.1";
                    case 100: return "Windows 10";
                    default: return os.VersionString;
                }
            }
        }
    }
}
