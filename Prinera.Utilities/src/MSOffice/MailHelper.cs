using System;
using System.Diagnostics;

namespace Prinera.Utilities.MSOffice
{
    public static class MailHelper
    {
        /// <summary>
        /// Opens a new message in the default mail client; throws when there is none.
        /// </summary>
        public static void LaunchNewMessage(string subject, string body)
        {
            Process.Start("mailto:?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
        }
    }
}
