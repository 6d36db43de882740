using System;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// AfterRecordingCountdown event handler delegate
    /// </summary>
    public delegate void AfterRecordingCountdownEventHandler(object sender, EventArgs e);
}
