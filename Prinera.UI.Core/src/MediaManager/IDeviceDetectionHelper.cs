using System;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Interface for device detection
    /// </summary>
    public interface IDeviceDetectionHelper
    {
        /// <summary>
        /// Event for device removed
        /// </summary>
        event EventHandler<DeviceNotificationEventArgs> OnDeviceRemoved;

        /// <summary>
        /// Event for device arrived
        /// </summary>
        event EventHandler<DeviceNotificationEventArgs> OnDeviceArrived;

        /// <summary>
        /// Method for Hwnd Handler
        /// </summary>
        /// <param name="hwnd">hwnd pointer</param>
        /// <param name="msg">msg integer</param>
        /// <param name="wParam">wParam pointer</param>
        /// <param name="lParam">lParam pointer</param>
        IntPtr HwndHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled);

        /// <summary>
        /// method to process the win message
        /// </summary>
        /// <param name="msg">msg value</param>
        /// <param name="wParam">wParam pointer</param>
        /// <param name="lParam">lParam pointer</param>
        void ProcessWinMessage(int msg, IntPtr wParam, IntPtr lParam, ref bool handled);

        /// <summary>
        /// Registers the audio and video for Device Notification
        /// </summary>
        void RegisterDeviceNotification();

        /// <summary>
        /// UnRegisters the devices
        /// </summary>
        void UnRegisterDevices();
    }
}
