/*
 * Reports DPI and DPI awareness through Win32 calls, with 96 on both axes as the fallback. The
 * per-monitor paths first check IsEightOneOrNewer and return the fallback on older systems.
 * Otherwise they map a visual's window or a rectangle to the nearest monitor and read that
 * monitor's DPI through GetDpi. GetSystemDpi reads the screen device context instead and does no
 * version check.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Prinera.Client.Dpi.Win32;

namespace Prinera.Client.Dpi
{
  public static class DpiChecker
  {
    private const double DefaultDpi = 96d;
    private const int LogPixelsX = 88;
    private const int LogPixelsY = 90;

    public static bool IsPerMonitorDpiAware()
    {
      if (!IsEightOneOrNewer)
        return false;

      NativeMethods.ProcessDpiAwareness awareness;
      // IntPtr.Zero queries the current process, and any nonzero HRESULT is treated as not
      // per-monitor aware.
      var result = NativeMethods.GetProcessDpiAwareness(IntPtr.Zero, out awareness);
      if (result != 0)
        return false;

      return awareness == NativeMethods.ProcessDpiAwareness.ProcessPerMonitorDpiAware;
    }

    public static Point GetSystemDpi()
    {
      IntPtr deviceContext = IntPtr.Zero;
      try
      {
        // GetDC with a null window returns the screen's device context. The finally block releases
        // it even if GetDeviceCaps throws, and only when a context was obtained.
        deviceContext = NativeMethods.GetDC(IntPtr.Zero);
        return new Point(NativeMethods.GetDeviceCaps(deviceContext, LogPixelsX),
                         NativeMethods.GetDeviceCaps(deviceContext, LogPixelsY));
      }
      finally
      {
        if (deviceContext != IntPtr.Zero)
          NativeMethods.ReleaseDC(IntPtr.Zero, deviceContext);
      }
    }

    public static Point GetDpiFromVisual(Visual sourceVisual)
    {
      if (!IsEightOneOrNewer)
        return new Point(DefaultDpi, DefaultDpi);

      // A visual not yet hosted in an HwndSource has no window handle, so the fallback is returned
      // for it.
      var source = PresentationSource.FromVisual(sourceVisual) as HwndSource;
      if (source == null)
        return new Point(DefaultDpi, DefaultDpi);

      var handleMonitor = NativeMethods.MonitorFromWindow(source.Handle,
                                                          NativeMethods.MonitorDefaults.MonitorDefaultToNearest);
      return GetDpi(handleMonitor);
    }

    /// <summary>
    /// Uses native methods to get the dpi seetings regarding the different windows versions behave
    /// </summary>
    /// <param name="sourceRect">Represents the area the dpi will be measured. Needed for windows versions newer than 8.1</param>
    /// <returns></returns>
    public static Point GetDpiFromRect(NativeMethods.Rect sourceRect)
    {
      if (!IsEightOneOrNewer)
        return new Point(DefaultDpi, DefaultDpi);

      var handleMonitor = NativeMethods.MonitorFromRect(ref sourceRect,
                                                        NativeMethods.MonitorDefaults.MonitorDefaultToNearest);
      return GetDpi(handleMonitor);
    }
    
    private static Point GetDpi(IntPtr handleMonitor)
    {
      if (handleMonitor == IntPtr.Zero)
        return new Point(DefaultDpi, DefaultDpi);

      uint dpiPerMonitorsX = 1;
      uint dpiPerMonitorsY = 1;

      NativeMethods.GetDpiForMonitor(handleMonitor,
                                     NativeMethods.MonitorDpiType.Default,
                                     ref dpiPerMonitorsX,
                                     ref dpiPerMonitorsY);

      return new Point(dpiPerMonitorsX, dpiPerMonitorsY);
    }

    public static bool IsEightOneOrNewer
    {
      get
      {
        Version osVersion = Environment.OSVersion.Version;

        // Version 6.3 or any later 6.x passes, as does any major version of 7 and above; for
        // example, 6.1 fails and 10.0 passes.
        return (osVersion.Major == 6 && osVersion.Minor >= 3) || (osVersion.Major >= 7);
      }
    }
  }
}
