/*
 * Imports of the GDI functions that create, select and delete pens and draw straight lines on a
 * device context.
 */
using System;
using System.Runtime.InteropServices;

namespace Prinera.Utilities.PInvoke
{
    /// <summary>
    /// gdi32.dll declarations; only called on Windows.
    /// </summary>
    public static class Gdi32
    {
        /// <summary>
        /// Returns a pen handle that must be released with DeleteObject once it is no longer
        /// selected into a device context.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreatePen(int fnPenStyle, int nWidth, int crColor);

        /// <summary>
        /// Returns the object that was selected before, so it can be selected back before the pen
        /// is deleted.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll")]
        public static extern bool MoveToEx(IntPtr hdc, int x, int y, IntPtr lpPoint);

        [DllImport("gdi32.dll")]
        public static extern bool LineTo(IntPtr hdc, int nXEnd, int nYEnd);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
    }
}
