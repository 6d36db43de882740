using System.Windows.Forms;

namespace Prinera.RecordingProcess
{
    /// <summary>
    /// Process-wide shared state. ServerForm's constructor sets both properties before anything else
    /// uses them.
    /// </summary>
    public static class AppContext
    {
        public static ProcessLogger Logger { get; set; }
        public static Form MainWindow { get; set; }
    }
}
