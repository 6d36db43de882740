/*
 * Reads the PRINERADATA license cookie for a URI from Internet Explorer's cookie cache.
 * GetLicenseCookie passes only that cookie name to FindCookies, takes the first cookie found, and
 * strips the cookie name out of its value. GetDefaultBrowserCookies instead chooses a cache reader
 * from the system's default browser type.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Prinera.Utilities.WebBrowser;

namespace Prinera.Security
{  
    public class LicenseCookie
    {
        private const string PrineraCookieName = "PRINERADATA";
        
        public static string GetLicenseCookie( string uri )
        {
            string licenseCookie = string.Empty;
            List<string> cookieNames = new List<string>();
            cookieNames.Add( PrineraCookieName );

            // An invalid uri string makes the Uri constructor throw before any cookie lookup.
            CookieCollection collection = FindCookies( new Uri( uri ), cookieNames );

            if ( collection.Count > 0 )
            {
                // Every occurrence of the name is removed from the value; for example,
                // "PRINERADATAabc" becomes "abc". With no cookie found, the empty string is
                // returned.
                licenseCookie = collection[0].Value.Replace( PrineraCookieName, string.Empty );
            }            

            return licenseCookie;
        }

        public static CookieCollection FindCookies( Uri uri, List<string> cookieNames )
        {
            // Always reads Internet Explorer's cache, whatever the default browser is.
            return InternetExplorer.CheckIECacheForCookies( uri, cookieNames );
        }

        private static CookieCollection GetDefaultBrowserCookies( Uri uri, List<string> cookieNames )
        {
            WebBrowserType type = WebBrowser.GetSystemDefaultBrowserType();
		    
            // IE and Firefox have their own readers; every other browser type falls through to the
            // Chrome reader.
            switch ( type )
            {
                case WebBrowserType.IE: return InternetExplorer.CheckIECacheForCookies(uri, cookieNames);
                case WebBrowserType.FIREFOX:  return Firefox.CheckFXCacheForCookies(uri, cookieNames);                
            }

            // default to chrome
            return Chrome.CheckCHROMECacheForCookies( uri, cookieNames );
        }
    }
}
