using System;
using System.Runtime.InteropServices;
using Prinera.Utilities.PInvoke;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Device Notification Event arguments 
    /// </summary>
    public class DeviceNotificationEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor for the event arguments
        /// </summary>
        /// <param name="lParam">lParam pointer</param>
        /// <param name="wParam">wParam pointer</param>
        public DeviceNotificationEventArgs(IntPtr lParam, IntPtr wParam)
        {
            // Both values are stored as raw pointers; lParam is read only when the typed
            // properties below are accessed.
            this.LParam = lParam;
            this.WParam = wParam;
        }

        /// <summary>
        /// Gets or sets the value of lParam
        /// </summary>
        public IntPtr LParam { get; set; }

        /// <summary>
        /// Gets or sets the value of WParam
        /// </summary>
        public IntPtr WParam { get; set; }

        /// <summary>
        /// Gets the Device Broadcast Header
        /// </summary>
        public User32.DEV_BROADCAST_HDR DevBroadcastHdr
        {
            // This reads from lParam each time it is called, so it is valid only while the
            // notification message is being handled. The header tells which broadcast structure
            // follows.
            get { return (User32.DEV_BROADCAST_HDR)Marshal.PtrToStructure(this.LParam, typeof(User32.DEV_BROADCAST_HDR)); }
        }

        /// <summary>
        /// Gets the DevBroadcastInterface
        /// </summary>
        public User32.DEV_BROADCAST_DEVICEINTERFACE DevBroadcastInterface
        {
            // This is meaningful only when the header's device type is the interface type; for
            // other types the fields read here do not describe the device.
            get { return (User32.DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(this.LParam, typeof(User32.DEV_BROADCAST_DEVICEINTERFACE)); }
        }
    }
}
