using System;
using System.Net;
using Prinera.Utilities.Properties;

namespace Prinera.Utilities.Youtube
{
    /// <summary>
    /// YouTube (Google OAuth) authentication; the API's base address is the YoutubeApiAddress setting.
    /// </summary>
    public class AuthenticationService
    {
        public class YoutubeAuthResponse
        {
            public string access_token { get; set; }
        }

        /// <summary>
        /// True when the token is valid (tokeninfo answers 200).
        /// </summary>
        public bool VerifyToken(string token)
        {
            var request = WebRequest.Create(Settings.Default.YoutubeApiAddress + "oauth2/v1/tokeninfo?access_token=" + Uri.EscapeDataString(token));
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return response.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}
