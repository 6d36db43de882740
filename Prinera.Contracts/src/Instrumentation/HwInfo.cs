/*
 * Gathers hardware figures when constructed: physical cores and visible memory through WMI
 * queries, logical cores from the runtime, and monitor count and working-area sizes from Windows
 * Forms. An exception stops collection at that point and leaves the remaining properties at their
 * defaults, so monitor data is filled only when both WMI queries succeed.
 */
using System;
using System.Linq;
using System.Management;
using System.Windows.Forms;

namespace Prinera.Contracts.Instrumentation
{
	[Serializable]
	public class HwInfo
	{
		public string Ram { get; set; }
		public int CpuCores { get; set; }
		public int LogicalCores { get; set; }
		public int Monitors { get; set; }
		public string[] MonitorResolutions { get; set; }

		public HwInfo()
		{
			try
			{
				// Sums NumberOfCores over every processor instance, so two 4-core sockets give 8.
				CpuCores = new ManagementObjectSearcher("Select NumberOfCores from Win32_Processor")
					.Get()
					.Cast<ManagementBaseObject>()
					.Sum(item => Convert.ToInt32(item["NumberOfCores"].ToString()));

				LogicalCores = Environment.ProcessorCount;

				var obj = (new ManagementObjectSearcher("Select TotalVisibleMemorySize from Win32_OperatingSystem")
					.Get()
					.Cast<ManagementObject>()
					.First());
				// Kept as the raw WMI text, which WMI reports in kilobytes.
				Ram = obj["TotalVisibleMemorySize"].ToString();

				UpdateMonitorInfo();
			}
			catch (Exception)
			{
			}
		}

		public void UpdateMonitorInfo()
		{
			Monitors = SystemInformation.MonitorCount;

			// WorkingArea excludes taskbars, so a 1920x1080 screen with a 40-pixel bottom taskbar
			// gives "1920 x 1040".
			MonitorResolutions = Screen.AllScreens.Select(x => x.WorkingArea.Width + " x " + x.WorkingArea.Height)
				.ToArray();
		}
	}
}
