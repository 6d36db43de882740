/*
 * Lets the user draw freehand lines on the desktop with the mouse. Initialize installs a
 * system-wide low-level mouse hook whose callback lives in MouseEventHelper, and subscribes to
 * that helper's down, up and move events. A mouse-down toggles drawing on or off and records the
 * start point. While drawing is on, each move draws a segment from the last point to the cursor
 * through Lines and then advances the start point. UnInitialize removes the hook, so it must
 * follow Initialize.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using Prinera.Utilities.General;
using Prinera.Utilities.PInvoke;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Class for drawing lines
    /// </summary>
    public class MouseEventController : IMouseEventController
    {
        private int _xStart;
        private int _yStart;
        private bool _drawNow;
        private int _width = 3;
        private System.Drawing.Color _color = System.Drawing.Color.Blue;

        private MouseEventHelper _mouseEventHelper;
        /// <summary>
        /// Static so the delegate given to SetWindowsHookEx stays referenced and is not collected
        /// while the native hook can still call it. It is shared by all instances.
        /// </summary>
        private static User32.HookProc callbackDelegate = null;
        public Lines line;

        private const int WH_MOUSE_LL = 14;

        /// <summary>
        /// start x co-ordinate
        /// </summary>
        public int XStart
        {
            get { return _xStart; }
            set { _xStart = value; }
        }

        /// <summary>
        /// start y co-ordinate
        /// </summary>
        public int YStart
        {
            get { return _yStart; }
            set { _yStart = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to draw now
        /// </summary>
        public bool DrawNow
        {
            get { return _drawNow; }
            set { _drawNow = value; }
        }

        /// <summary>
        /// width of the line
        /// </summary>
        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        /// <summary>
        /// Color of the line
        /// </summary>
        public System.Drawing.Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        /// <summary>
        /// Set by Hook and used by UnHook; it is zero until Hook runs.
        /// </summary>
        private IntPtr HookHandle = IntPtr.Zero;

        /// <summary>
        /// Custom event sink for mouse events
        /// </summary>
        public void Initialize()
        {
            _mouseEventHelper = new MouseEventHelper();
            _mouseEventHelper.MouseDown += new MouseEventHandler(this.OnMouseDownEvent);
            _mouseEventHelper.MouseUp += new MouseEventHandler(this.OnMouseUpEvent);
            _mouseEventHelper.MouseMove += new MouseEventHandler(this.OnMouseMoveEvent);
            this.Hook();

            line = new Lines();
        }

        /// <summary>
        /// Uninitializes the mouse event hooking
        /// </summary>
        public void UnInitialize()
        {
            this.UnHook();
        }

        /// <summary>
        /// Hooks up the mouse events
        /// </summary>
        public void Hook()
        {
            // The module handle of this assembly is passed as the hook's instance handle.
            IntPtr hInstance = Marshal.GetHINSTANCE(Assembly.GetExecutingAssembly().GetModules()[0]);

            callbackDelegate = new User32.HookProc(_mouseEventHelper.HookCallbackProcedure);
            // A thread id of 0 with WH_MOUSE_LL hooks mouse input for every thread on the desktop.
            this.HookHandle = User32.SetWindowsHookEx(WH_MOUSE_LL, callbackDelegate, hInstance, 0);
        }

        /// <summary>
        /// Unhook the mouse events
        /// </summary>
        public void UnHook()
        {
            if (!User32.UnhookWindowsHookEx(this.HookHandle))
            {
                // Win32Exception built without arguments takes the last Win32 error code, and
                // callbackDelegate is kept when unhooking fails.
                throw new Win32Exception();
            }

            callbackDelegate = null;
        }

        private void OnMouseDownEvent(object sender, MouseEventArgs e)
        {
            this.XStart = e.X;
            this.YStart = e.Y;
            // The first click starts drawing from the click point, and the next click stops it.
            this.DrawNow = !this.DrawNow;
        }

        private void OnMouseMoveEvent(object sender, MouseEventArgs e)
        {
            if (this.DrawNow)
            {
                // For example, with the start at (10,10) and a move to (15,12), this draws from
                // (10,10) to (15,12) and the start becomes (15,12), so segments join into one
                // path.
                line.DrawALine(XStart, YStart, e.X, e.Y, Width, Color);
                XStart = e.X;
                YStart = e.Y;
            }
        }

        /// <summary>
        /// Mouse-up does nothing, so drawing ends only on the next mouse-down.
        /// </summary>
        private void OnMouseUpEvent(object sender, MouseEventArgs e)
        {
        }
    }
}
