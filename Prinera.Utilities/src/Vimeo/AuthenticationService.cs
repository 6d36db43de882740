using System.Net;
using Prinera.Utilities.Properties;

namespace Prinera.Utilities.Vimeo
{
    /// <summary>
    /// Vimeo API authentication; the API's base address is the VimeoApiAddress setting.
    /// </summary>
    public class AuthenticationService
    {
        public class VimeoAuthResponse
        {
            public string access_token { get; set; }
            public string scope { get; set; }
        }

        /// <summary>
        /// True when the API accepts the token (oauth/verify answers 200).
        /// </summary>
        public bool VerifyToken(string token)
        {
            var request = WebRequest.Create(Settings.Default.VimeoApiAddress + "oauth/verify");
            request.Headers[HttpRequestHeader.Authorization] = "bearer " + token;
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
