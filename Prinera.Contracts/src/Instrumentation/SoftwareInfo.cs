/*
 * Records the operating system, its bitness, the runtime version, a terminal-session flag and an
 * installed Office application version as strings when constructed. The version probe checks
 * registry install roots from the newest version down and reports the first one whose Path
 * directory exists.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Prinera.Contracts.Instrumentation
{
	[Serializable]
	public class SoftwareInfo
	{
		public string Os { get; set; }
		public string OsBits { get; set; }
		public string NetFx { get; set; }
		public string MsPptVersion { get; set; }
		public string IsTerminalSession { get; set; }

		public SoftwareInfo()
		{
			Os = Environment.OSVersion.ToString();
			OsBits = (Environment.Is64BitOperatingSystem ? "64" : "32");
			NetFx = Environment.Version.ToString();
			MsPptVersion = PowerPointVersion();
		    // Stored as bool.ToString(), so the value is "True" or "False".
		    IsTerminalSession = SystemInformation.TerminalServerSession.ToString();
		}

		private static string PowerPointVersion()
		{
			// Probes 2 views × 3 versions = 6 keys: the native path first and then Wow6432Node,
			// with the newest version first within each.
			var versions = new[] { "15.0", "14.0", "12.0" };
			var patterns = new[] { "", @"Wow6432Node\" };
            string message = string.Empty;
            
			foreach (var pattern in patterns)
			{
				foreach (var version in versions)
				{
                    // On a 64-bit OS the native path means a 64-bit install and Wow6432Node a
                    // 32-bit one, for example "15.0 32 Bit"; on a 32-bit OS every hit is labelled
                    // 32 Bit.
                    if (IsInstallLocPresentAt(string.Format(@"SOFTWARE\{0}Microsoft\Office\{1}\PowerPoint\InstallRoot", pattern, version), ref message))
						return Environment.Is64BitOperatingSystem ? version + " " + (string.IsNullOrEmpty(pattern) ? "64 Bit" : "32 Bit") : version + " 32 Bit";
				}
			}
			// Empty when none of the probed keys points at an existing install folder.
			return string.Empty;
		}

		private static bool IsInstallLocPresentAt(string registryKey, ref string message)
		{
			// Opening the 64-bit view keeps registry redirection from hiding native keys when this
			// process is 32-bit, so the Wow6432Node paths have to be named explicitly.
			using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
			{
				using (var key = hklm.OpenSubKey(registryKey))
				{
                    message += "Key: " + registryKey + "\r\n";

					if (key != null)
					{
					    string path = key.GetValue("Path") as string;
                        message += " - " + path + "\r\n";
						// A key whose Path value is missing, or which points to a folder that no
						// longer exists, counts as not installed.
						if (path != null)
							return Directory.Exists(path);
					}
					return false;
				}
			}
		}
	}
}
