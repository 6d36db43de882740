/*
 * Raises arrival and removal events for audio and video devices by listening for Windows
 * device-change messages on a hidden message window. The constructor creates that window.
 * RegisterDeviceNotification then hooks HwndHandler onto it, registers one video and one audio
 * device-interface class, and keeps the two notification handles. Each incoming message passes
 * through HwndHandler to ProcessWinMessage, which turns arrival and remove-complete codes into
 * OnDeviceArrived and OnDeviceRemoved. UnRegisterDevices releases both handles and removes the
 * hook, so it pairs with RegisterDeviceNotification.
 */
using System;
using System.Windows.Interop;
using Prinera.Utilities.PInvoke;
using System.Runtime.InteropServices;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Device Detection helper class
    /// </summary>
    public class DeviceDetectionHelper : IDeviceDetectionHelper
    {
        #region Public Methods
        /// <summary>
        /// constructor for DeviceDetectionHelper
        /// </summary>
        public DeviceDetectionHelper()
        {
            // If the window cannot be created, _hwndSource stays null. RegisterDeviceNotification
            // and UnRegisterDevices then do nothing, and neither event ever fires.
            try
            {
                _hwndSource = new System.Windows.Interop.HwndSource(0, 0, 0, 0, 0, "SomeName", IntPtr.Zero);
            }
            catch
            {
                // Ignore and proceed
            }
        }

        /// <summary>
        /// Event to Device Removed
        /// </summary>
        public event EventHandler<DeviceNotificationEventArgs> OnDeviceRemoved;

        /// <summary>
        /// Event to Device Arrived
        /// </summary>
        public event EventHandler<DeviceNotificationEventArgs> OnDeviceArrived;

        /// <summary>
        /// Method for Hwnd Handler
        /// </summary>
        /// <param name="hwnd">hwnd pointer</param>
        /// <param name="msg">msg integer</param>
        /// <param name="wParam">wParam pointer</param>
        /// <param name="lParam">lParam pointer</param>
        public IntPtr HwndHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // A message that an earlier hook already marked handled is passed over, and the return
            // value of zero leaves the message result unchanged.
            if (!handled)
            {
                this.ProcessWinMessage(msg, wParam, lParam, ref handled);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// method to process the win message
        /// </summary>
        /// <param name="msg">msg value</param>
        /// <param name="wParam">wParam pointer</param>
        /// <param name="lParam">lParam pointer</param>
        public void ProcessWinMessage(int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only WM_DEVICECHANGE is looked at, and any wParam code other than the two cases
            // below falls through the switch untouched.
            if (msg == WM_DEVICECHANGE)
            {
                switch (wParam.ToInt32())
                {
                    case DBT_DEVICEARRIVAL:
                        // handled is set only when a subscriber exists, so with no listener the
                        // message stays unhandled for later hooks.
                        if (this.OnDeviceArrived != null)
                        {
                            // lParam is passed on so that handlers can read the broadcast header
                            // or interface structure through DeviceNotificationEventArgs.
                            this.OnDeviceArrived(this, new DeviceNotificationEventArgs(lParam, wParam));
                            handled = true;
                        }
                        break;
                    case DBT_DEVICEREMOVECOMPLETE:
                        if (this.OnDeviceRemoved != null)
                        {
                            this.OnDeviceRemoved(this, new DeviceNotificationEventArgs(lParam, wParam));
                            handled = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Registers the audio and video for Device Notification
        /// </summary>
        public void RegisterDeviceNotification()
        {
            if (_hwndSource != null)
            {
                // Both handles are kept so UnRegisterDevices can release them later.
                this._cameraHandler = RegisterForVideo();
                this._audioHandler = RegisterForAudio();
            }
        }

        /// <summary>
        /// UnRegisters the devices
        /// </summary>
        public void UnRegisterDevices()
        {
            if (_hwndSource != null)
            {
                User32.UnregisterDeviceNotification(this._cameraHandler);
                User32.UnregisterDeviceNotification(this._audioHandler);
                _hwndSource.RemoveHook(new HwndSourceHook(this.HwndHandler));
            }
        }
        #endregion
        
        #region Private Methods
        private IntPtr RegisterForVideo()
        {
            System.OperatingSystem osInfo = System.Environment.OSVersion;
            // On Win32NT with a major version of at most 6 and a minor version of at most 1, the
            // first class is used, and otherwise the second. For example, version 6.1 picks the
            // first, and 10.0 picks the second because 10 is greater than 6.
            string className = (osInfo.Platform == System.PlatformID.Win32NT && osInfo.Version.Major <= 6 && osInfo.Version.Minor <= 1)
                ? "65E8773D-8F56-11D0-A3B9-00A0C9223196" : "e5323777-f976-4f5b-9b55-b94699c46e44";
            return this.Register(className);
        }

        private IntPtr RegisterForAudio()
        {
            return this.Register("6994AD04-93EF-11D0-A3CC-00A0C9223196");
        }

        /// <summary>
        /// The hook is added on each call, and before registration, so the window is already hooked
        /// when a notification arrives.
        /// </summary>
        private IntPtr Register(string mediaClass)
        {
            _hwndSource.AddHook(new HwndSourceHook(this.HwndHandler));
            var dbi = new User32.DEV_BROADCAST_DEVICEINTERFACE();
            // dbcc_size must hold the marshalled size of the structure for the registration call
            // to accept it.
            int size = Marshal.SizeOf(dbi);
            dbi.dbcc_size = size;
            dbi.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            dbi.dbcc_reserved = 0;
            // An invalid GUID string would throw FormatException here.
            dbi.dbcc_classguid = new Guid(mediaClass).ToByteArray();

            // The structure is copied into unmanaged memory because RegisterDeviceNotification
            // takes a pointer to it.
            IntPtr devBroadcastDeviceInterface = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(dbi, devBroadcastDeviceInterface, true);
            // A flags value of 0 sends notifications to the given window handle, which is the
            // hidden window. The returned handle is zero if registration fails.
            return User32.RegisterDeviceNotification(_hwndSource.Handle, devBroadcastDeviceInterface, 0); 
        }
        #endregion

        #region Private Declarations

        /// <summary>
        /// Stays null when the constructor could not create the window.
        /// </summary>
        private HwndSource _hwndSource;
        private IntPtr _audioHandler;
        private IntPtr _cameraHandler;

        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;

        #endregion
    }
}
