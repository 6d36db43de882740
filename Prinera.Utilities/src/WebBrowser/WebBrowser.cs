using System.Diagnostics;
using Microsoft.Win32;

namespace Prinera.Utilities.WebBrowser
{
    public static class WebBrowser
    {
        /// <summary>
        /// The user's choice for http links; anything not IE or Firefox counts as Chrome.
        /// </summary>
        public static WebBrowserType GetSystemDefaultBrowserType()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice"))
            {
                // A missing key or value counts as empty and falls through to Chrome.
                var progId = (key == null ? null : key.GetValue("ProgId") as string) ?? string.Empty;
                // Prefix checks cover ProgIds with suffixes, e.g. IE.HTTP.
                if (progId.StartsWith("IE")) return WebBrowserType.IE;
                if (progId.StartsWith("Firefox")) return WebBrowserType.FIREFOX;
                return WebBrowserType.CHROME;
            }
        }

        public static void LaunchUrlUsingDefaultWebBrowser(string url)
        {
            Process.Start(url);
        }
    }
}
