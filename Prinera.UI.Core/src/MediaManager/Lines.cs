using Prinera.Utilities.PInvoke;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// class to draw lines
    /// </summary>
    public class Lines
    {
        private System.IntPtr _hWindow;
        private System.Drawing.Point _point;
        private int _color;

        /// <summary>
        /// Method to draw lines
        /// </summary>
        /// <param name="x1">start x co-ordinate</param>
        /// <param name="y1">start y co-ordinate</param>
        /// <param name="x2">end x co-ordinate</param>
        /// <param name="y2">end y co-ordinate</param>
        /// <param name="width">width</param>
        /// <param name="color">color to draw</param>
        public void DrawALine(int x1, int y1, int x2, int y2, int width, System.Drawing.Color color)
        {
            this._point = new System.Drawing.Point();

            // This uses the device context of the whole desktop window, so the line is drawn on
            // screen directly, outside any form.
            this._hWindow = User32.GetWindowDC(User32.GetDesktopWindow());

            this._color = System.Drawing.ColorTranslator.ToWin32(color);
            // Pen style 0 is a solid pen; the colour must be in Win32 COLORREF form, which is why
            // it is converted above.
            System.IntPtr hMyPen = Gdi32.CreatePen(0, width, this._color);
            System.IntPtr hOldPen = Gdi32.SelectObject(this._hWindow, hMyPen);
            // _point is always (0,0), so the value packed here is zero.
            Gdi32.MoveToEx(this._hWindow, x1, y1, (System.IntPtr)((_point.X << 16) | _point.Y & 0xFFFF));
            Gdi32.LineTo(this._hWindow, x2, y2);

            // The previous pen is restored before the DC from GetWindowDC is released and the pen
            // is deleted.
            Gdi32.SelectObject(this._hWindow, hOldPen);
            User32.ReleaseDC(User32.GetDesktopWindow(), this._hWindow);
            Gdi32.DeleteObject(hMyPen);
        }
    }
}
