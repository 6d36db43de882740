using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace Prinera.Utilities.WebBrowser
{
    public static class InternetExplorer
    {
        /// <summary>
        /// Includes HttpOnly cookies, which the call leaves out without this flag.
        /// </summary>
        private const int INTERNET_COOKIE_HTTPONLY = 0x2000;

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref int size, int flags, IntPtr reserved);

        /// <summary>
        /// The named cookies that WinINet (Internet Explorer) holds for the URI; never null.
        /// </summary>
        public static CookieCollection CheckIECacheForCookies(Uri uri, List<string> cookieNames)
        {
            var cookies = new CookieCollection();
            int size = 0;
            // The first call has no buffer and only asks for the size; failure or a zero size
            // means no cookies.
            if (!InternetGetCookieEx(uri.ToString(), null, null, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero) || size == 0)
            {
                return cookies;
            }
            var data = new StringBuilder(size);
            if (!InternetGetCookieEx(uri.ToString(), null, data, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
            {
                return cookies;
            }
            // The data reads "name1=value1; name2=value2".
            foreach (var pair in data.ToString().Split(';'))
            {
                // Splits at the first '=' only, so values containing '=' stay whole; pairs without
                // '=' are skipped.
                var parts = pair.Trim().Split(new[] { '=' }, 2);
                // The name match is exact and case-sensitive.
                if (parts.Length == 2 && cookieNames.Contains(parts[0]))
                {
                    // A repeated name replaces the earlier cookie, since its path and domain are
                    // the same.
                    cookies.Add(new Cookie(parts[0], parts[1], "/", uri.Host));
                }
            }
            return cookies;
        }
    }
}
