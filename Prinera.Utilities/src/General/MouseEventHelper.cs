/*
 * A procedure for a low-level mouse hook. It reads the cursor position and raises MouseMove,
 * MouseDown or MouseUp for moves and for left and right button presses and releases. Other
 * messages raise nothing, and every call is passed on to the next hook.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Prinera.Utilities.PInvoke;

namespace Prinera.Utilities.General
{
    /// <summary>
    /// Turns the messages of a low-level mouse hook (WH_MOUSE_LL) into WinForms mouse events.
    /// </summary>
    public class MouseEventHelper
    {
        private const int WM_MOUSEMOVE = 0x200, WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202, WM_RBUTTONDOWN = 0x204, WM_RBUTTONUP = 0x205;

        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseMove;

        public IntPtr HookCallbackProcedure(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // A negative nCode means the message must not be processed, only passed on.
            if (nCode >= 0)
            {
                // MSLLHOOKSTRUCT starts with the point in screen coordinates.
                int x = Marshal.ReadInt32(lParam), y = Marshal.ReadInt32(lParam, 4);
                switch ((int)wParam)
                {
                    case WM_MOUSEMOVE: Raise(MouseMove, MouseButtons.None, x, y); break;
                    case WM_LBUTTONDOWN: Raise(MouseDown, MouseButtons.Left, x, y); break;
                    case WM_RBUTTONDOWN: Raise(MouseDown, MouseButtons.Right, x, y); break;
                    case WM_LBUTTONUP: Raise(MouseUp, MouseButtons.Left, x, y); break;
                    case WM_RBUTTONUP: Raise(MouseUp, MouseButtons.Right, x, y); break;
                }
            }
            // Runs for every code so that later hooks still get the message; the next hook's
            // result is returned unchanged.
            return User32.CallNextHookEx(IntPtr.Zero, nCode, wParam, lParam);
        }

        private void Raise(MouseEventHandler handler, MouseButtons button, int x, int y)
        {
            if (handler != null)
            {
                // The click count is 1 for button events and 0 for moves, and the wheel delta is
                // always 0.
                handler(this, new MouseEventArgs(button, button == MouseButtons.None ? 0 : 1, x, y, 0));
            }
        }
    }
}
