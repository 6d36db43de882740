/*
 * Win32 declarations for working out display scaling. They read a process's DPI awareness, find
 * the monitor that holds a window or rectangle, get that monitor's DPI, and read device
 * capabilities through a display context. The enum values are the raw values these calls expect.
 */
using System;
using System.Runtime.InteropServices;

namespace Prinera.Client.Dpi.Win32
{
    public static class NativeMethods
    {
        public enum ProcessDpiAwareness
        {
            ProcessDpiUnaware = 0,
            ProcessSystemDpiAware = 1,
            ProcessPerMonitorDpiAware = 2
        }

        public enum MonitorDefaults : uint
        {
            MonitorDefaultToNull = 0,
            MonitorDefaultToPrimary = 1,
            MonitorDefaultToNearest = 2
        }

        public enum MonitorDpiType
        {
            EffectiveDpi = 0,
            AngularDpi = 1,
            RawDpi = 2,
            /// <summary>
            /// Default is the same value as EffectiveDpi.
            /// </summary>
            Default = EffectiveDpi
        }

        /// <summary>
        /// Sequential layout lets it marshal as the Win32 RECT of four ints.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Rect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Both shcore calls return an HRESULT, which is zero on success.
        /// </summary>
        [DllImport("shcore.dll")]
        public static extern int GetProcessDpiAwareness(IntPtr hprocess, out ProcessDpiAwareness value);

        [DllImport("shcore.dll")]
        public static extern int GetDpiForMonitor(IntPtr hmonitor, MonitorDpiType dpiType, ref uint dpiX, ref uint dpiY);

        /// <summary>
        /// The flags choose what comes back when the window is on no monitor: null, the primary
        /// monitor, or the nearest one.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr hwnd, MonitorDefaults flags);

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromRect(ref Rect rect, MonitorDefaults flags);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hwnd);

        /// <summary>
        /// A DC from GetDC is released here with the same window handle it was taken with.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, int index);
    }
}
