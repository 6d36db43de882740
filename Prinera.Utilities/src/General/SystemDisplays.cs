/*
 * Lists the screens that WinForms reports. Each screen's GDI device name is paired with the
 * description that EnumDisplayDevices gives for the first device under that adapter name.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Prinera.Utilities.General
{
    public static class SystemDisplays
    {
        public class MonitorInfo
        {
            public string GdiName { get; set; }
            public string FriendlyName { get; set; }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAY_DEVICE
        {
            public int cb;
            /// <summary>
            /// ByValTStr fields are fixed-size inline character arrays, so Marshal.SizeOf gives the
            /// full native size that cb must hold.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceKey;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        /// <summary>
        /// One entry per screen: its GDI device name and the name of the monitor attached to it.
        /// </summary>
        public static IEnumerable<MonitorInfo> GetMonitors()
        {
            var monitors = new List<MonitorInfo>();
            foreach (var screen in Screen.AllScreens)
            {
                // A fresh struct is built for each screen, with cb set to the struct size before
                // the call.
                var device = new DISPLAY_DEVICE { cb = Marshal.SizeOf(typeof(DISPLAY_DEVICE)) };
                monitors.Add(new MonitorInfo
                {
                    GdiName = screen.DeviceName,
                    FriendlyName = EnumDisplayDevices(screen.DeviceName, 0, ref device, 0) ? device.DeviceString : null
                });
            }
            return monitors;
        }
    }
}
