using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Forms;

namespace Prinera.Utilities.UI
{
    /// <summary>
    /// Places windows on a screen, and as an instance keeps a WPF window scaled to the DPI of the
    /// monitor it is on (WM_DPICHANGED). The WPF state sits in a nested class, so the WinForms
    /// placement also loads where there is no WPF.
    /// </summary>
    public class WindowHandler
    {
        private DpiScaler _scaler;

        public static System.Drawing.Point GetScreenLocation(WindowLocation location, Screen screen)
        {
            var area = screen.WorkingArea;
            switch (location)
            {
                case WindowLocation.Top: return new System.Drawing.Point(area.Left + area.Width / 2, area.Top);
                case WindowLocation.TopRight: return new System.Drawing.Point(area.Right, area.Top);
                default: return new System.Drawing.Point(area.Right, area.Bottom);
            }
        }

        public static void SetLocation(Form form, WindowLocation location)
        {
            var point = GetScreenLocation(location, Screen.FromControl(form));
            switch (location)
            {
                case WindowLocation.Top: form.Location = new System.Drawing.Point(point.X - form.Width / 2, point.Y); break;
                case WindowLocation.TopRight: form.Location = new System.Drawing.Point(point.X - form.Width, point.Y); break;
                default: form.Location = new System.Drawing.Point(point.X - form.Width, point.Y - form.Height); break;
            }
        }

        /// <summary>
        /// Starts following the window's monitor DPI; scaledElement (the window's content when null)
        /// is scaled against the DPI the window was created with.
        /// </summary>
        public void Initialize(Window window, FrameworkElement scaledElement)
        {
            _scaler = new DpiScaler(window, scaledElement ?? window.Content as FrameworkElement);
        }

        public void Close()
        {
            if (_scaler != null)
            {
                _scaler.Close();
                _scaler = null;
            }
        }

        private class DpiScaler
        {
            private const int WM_DPICHANGED = 0x02E0;
            private readonly FrameworkElement _scaledElement;
            private HwndSource _source;

            [DllImport("user32.dll")]
            private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

            public DpiScaler(Window window, FrameworkElement scaledElement)
            {
                _scaledElement = scaledElement;
                _source = PresentationSource.FromVisual(window) as HwndSource;
                if (_source != null)
                {
                    _source.AddHook(WndProc);
                }
            }

            public void Close()
            {
                if (_source != null)
                {
                    _source.RemoveHook(WndProc);
                    _source = null;
                }
            }

            private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
            {
                if (msg == WM_DPICHANGED && _scaledElement != null)
                {
                    // The new DPI is in the low word of wParam; lParam points at the suggested RECT.
                    double systemDpi = 96 * _source.CompositionTarget.TransformToDevice.M11;
                    double scale = ((int)wParam & 0xFFFF) / systemDpi;
                    _scaledElement.LayoutTransform = new ScaleTransform(scale, scale);
                    int left = Marshal.ReadInt32(lParam), top = Marshal.ReadInt32(lParam, 4);
                    int right = Marshal.ReadInt32(lParam, 8), bottom = Marshal.ReadInt32(lParam, 12);
                    // SWP_NOZORDER | SWP_NOACTIVATE
                    SetWindowPos(hwnd, IntPtr.Zero, left, top, right - left, bottom - top, 0x0014);
                    handled = true;
                }
                return IntPtr.Zero;
            }
        }
    }
}
