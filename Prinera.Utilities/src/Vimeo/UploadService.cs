using System.Net;
using System.Web.Script.Serialization;
using Prinera.Utilities.Properties;

namespace Prinera.Utilities.Vimeo
{
    /// <summary>
    /// Vimeo API calls of an authorized user.
    /// </summary>
    public class UploadService
    {
        private readonly string _token;

        public UploadService(string token)
        {
            _token = token;
        }

        /// <summary>
        /// The signed-in user's account (GET me).
        /// </summary>
        public VimeoAccount GetAccountDetails()
        {
            using (var client = new WebClient())
            {
                // A new WebClient is made for each call, so the bearer header is set every time.
                client.Headers[HttpRequestHeader.Authorization] = "bearer " + _token;
                // HTTP errors surface as WebException, and properties missing from the JSON keep
                // their defaults.
                return new JavaScriptSerializer().Deserialize<VimeoAccount>(client.DownloadString(Settings.Default.VimeoApiAddress + "me"));
            }
        }
    }

    public class VimeoAccount
    {
        /// <summary>
        /// Names mirror the JSON keys of the response.
        /// </summary>
        public UploadQuota upload_quota { get; set; }

        public class UploadQuota
        {
            public QuotaSpace space { get; set; }
        }

        public class QuotaSpace
        {
            public long free { get; set; }
        }
    }
}
