using System;

namespace Prinera.Client.ViewModel.Abstraction
{
    /// <summary>
    /// Event data that hands a ScreenAreaCaptureViewModel to window-initialization handlers, set
    /// through the constructor and writable afterwards.
    /// </summary>
    public class WindowInitializeEventArgs : EventArgs
    {
        public WindowInitializeEventArgs(ScreenAreaCaptureViewModel screenAreaCaptureViewModel)
        {
            ScreenAreaCaptureViewModel = screenAreaCaptureViewModel;
        }

        public ScreenAreaCaptureViewModel ScreenAreaCaptureViewModel { get; set; }
    }
}
