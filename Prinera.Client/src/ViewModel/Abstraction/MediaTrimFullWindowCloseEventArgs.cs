using System;

namespace Prinera.Client.ViewModel.Abstraction
{
    /// <summary>
    /// Event data reporting, on closing the full trim window, whether media frames were generated.
    /// </summary>
    public class MediaTrimFullWindowCloseEventArgs : EventArgs
    {
        public MediaTrimFullWindowCloseEventArgs(bool hasGeneratedMediaFrames)
        {
            HasGeneratedMediaFrames = hasGeneratedMediaFrames;
        }

        public bool HasGeneratedMediaFrames { get; set; }
    }
}
