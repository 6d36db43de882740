using System.ComponentModel;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// BeforeEnterFullScreenMode event handler delegate
    /// </summary>
    public delegate void BeforeEnterFullScreenModeEventHandler(object source, CancelEventArgs e);
}
