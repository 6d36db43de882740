using System.ComponentModel;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// BeforeRecordingCountdown event handler delegate
    /// </summary>
    public delegate void BeforeRecordingCountdownEventHandler(object sender, CancelEventArgs e);
}
