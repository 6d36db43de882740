using System;
using System.Collections.Generic;
using System.Net;

namespace Prinera.Utilities.WebBrowser
{
    public static class Firefox
    {
        /// <summary>
        /// Firefox keeps its cookies in an SQLite database (cookies.sqlite), which this build has no
        /// reader for: no cookie is found there.
        /// </summary>
        public static CookieCollection CheckFXCacheForCookies(Uri uri, List<string> cookieNames)
        {
            return new CookieCollection();
        }
    }
}
