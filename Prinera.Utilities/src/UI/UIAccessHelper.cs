using System.Windows;
using System.Windows.Forms;

namespace Prinera.Utilities.UI
{
    public static class UIAccessHelper
    {
        /// <summary>
        /// Runs the delegate on the WPF dispatcher thread and waits for it; runs it at once when
        /// already there or when there is no WPF application.
        /// </summary>
        public static void SafeInvoke(MethodInvoker method)
        {
            var app = System.Windows.Application.Current;
            if (app == null || app.Dispatcher.CheckAccess())
            {
                method();
            }
            else
            {
                app.Dispatcher.Invoke(method);
            }
        }
    }
}
