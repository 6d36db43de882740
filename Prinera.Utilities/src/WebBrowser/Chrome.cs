using System;
using System.Collections.Generic;
using System.Net;

namespace Prinera.Utilities.WebBrowser
{
    public static class Chrome
    {
        /// <summary>
        /// Chrome keeps its cookies in an SQLite database (User Data\Default\Cookies), which this
        /// build has no reader for: no cookie is found there.
        /// </summary>
        public static CookieCollection CheckCHROMECacheForCookies(Uri uri, List<string> cookieNames)
        {
            return new CookieCollection();
        }
    }
}
