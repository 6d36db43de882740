using System;

namespace Prinera.Client.ViewModel.Abstraction
{
    /// <summary>
    /// Event data carrying one writable Adjust flag for recording cancellation.
    /// </summary>
    public class RecordingCancelEventArgs : EventArgs
    {
        public bool Adjust { get; set; }
    }
}
