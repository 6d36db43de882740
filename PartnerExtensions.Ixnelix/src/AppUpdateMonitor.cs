/*
 * Polls an update service over HTTP. When the service reports a download URL, it writes that URL
 * and its hash into the caller's UpdateDetails and invokes a callback. StartMonitoring builds the
 * query URL once, runs a check right away on a long-running task, and then runs one on each timer
 * tick. The _sleep flag makes a check return at once while another is running or after
 * StopMonitoring. Finding an update stops the timer before the callback runs, after which
 * DownloadUpdate can use the same details object, which now carries Url and Hash.
 */
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Interfaces.Updates;
using Prinera.Contracts.Utilities;
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Timers;
using System.Xml.Linq;


namespace PartnerExtensions.Ixnelix
{
    public class AppUpdateMonitor : IAppUpdateMonitor
    {

        const double Interval = 600000; //10 minutes, 10 * 60 * 1000
        Timer _timer = null;
        /// <summary>
        /// Holds the running download task; it is cleared when the download ends.
        /// </summary>
        Task _downloadTask = null;
        bool _sleep = false;

        public void StartMonitoring(UpdateDetails details, Action onAvailble)
        {
            _sleep = false;
            ILogger logger = DependencyInjector.Resolve<ILogger>();
            string updateUrl = AppSettings.Instance.GetValue<string>(CustomKeys.UpdateUrl);

            if (string.IsNullOrEmpty(updateUrl))
            {
                logger.Log("No update endpoint specified at the time of login. Won't check for updates");
                return;
            }

            // For example, major 3, minor 2 and build 15 give "3_2_15".
            string versionString = details.MajorVersion + "_" + details.MinorVersion + "_" + details.BuildVersion;
            string webUrl=updateUrl + "?os=" + details.OperatingSystem + "&version=" + versionString + "&name=Ixnelix&hashAlgorithm=sha256";

            Action checkUpdates = () =>
            {
                // A tick that arrives while a check is still running, or after StopMonitoring,
                // does nothing.
                if (_sleep) return;
                _sleep = true;

                try
                {
                    var uri = new Uri(webUrl);
                    WebRequest request = WebRequest.Create(uri);
                    WebResponse response = request.GetResponse();
                    StreamReader reader = new StreamReader(response.GetResponseStream());
                    // Trimming matters because whitespace before an XML declaration makes
                    // XDocument.Parse throw.
                    string result = reader.ReadToEnd().Trim(); // remove white spaces
                    XDocument document=XDocument.Parse(result);
                
                    
                    
                    XElement root = document.Root;
                    if (root == null)
                    {
                        logger.Log("No XML Response from update service");
                        return;
                    }
                   
                    // The expected shape is root > result > either error (code, message, args) or
                    // info (url, hash > value).
                    XElement resultElement = root.Element("result");
                    if (resultElement == null)
                    {
                        logger.Log("XML Response from update service has no result element");
                        return;
                    }

                    XElement errorElement  = resultElement.Element("error");

                    // An error element is handled first, so any info element next to it is
                    // ignored.
                    if (errorElement != null)
                    {
                        string code = GetElementValue(errorElement, "code");
                        string message = GetElementValue(errorElement, "message");
                        string args = GetElementValue(errorElement, "args");
                        string allLogged = "Code: " + code + "; Message: " + message + "; Args: " + args;
                        logger.Log("ERROR: Update service returned an error. " + allLogged);
                        return;
                    }
                  

                    XElement infoElement = resultElement.Element("info");
                    if (infoElement == null)
                    {
                        logger.Log("Update service returned an empty info - No updates available");
                        return;
                    }


                    string url = GetElementValue(infoElement,"url");
                    
                    // An info element with a missing or empty url counts as no update.
                    if (string.IsNullOrEmpty(url))
                    {
                        logger.Log("Update service - No updates available");
                        return;
                    }


                    // With no hash element the hash is empty, which never equals the 64-character
                    // digest computed after download, so such a file is deleted.
                    string hash = infoElement.Element("hash") != null
                                  ? GetElementValue(infoElement.Element("hash"), "value")
                                  : string.Empty;

                    logger.Log("Update service - we have an update!");
                    // Stopping before the callback keeps later ticks from reporting the same
                    // update again.
                    StopMonitoring();
                    details.Hash = hash;
                    details.Url = url;
                    onAvailble();

                }
                catch (Exception ex)
                {
                    // Network and parse failures are only logged; the timer keeps running, so the
                    // next tick tries again.
                    logger.LogError("Exception when checking for updates", ex);
                }
                finally
                {
                    // Runs on every exit, including the early returns, so the next tick can check.
                    _sleep = false;
                }
            };

            // A System.Timers.Timer repeats by default, raising Elapsed every ten minutes on a
            // pool thread.
            _timer = new Timer(Interval);
            _timer.Elapsed += (sender, args) => checkUpdates();
            _timer.Start();
            // The first check runs now instead of after a full interval.
            Task.Factory.StartNew(checkUpdates, TaskCreationOptions.LongRunning);
        }

        

        public void StopMonitoring()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
                // Makes a tick that was already queued return without checking.
                _sleep = true;
            }
        }

        public void DownloadUpdate(UpdateDetails updateDetails, Action onDownloadComplete)
        {
            ILogger logger = DependencyInjector.Resolve<ILogger>();
            // No task is started when either the folder or the filename is missing.
            if (string.IsNullOrEmpty(updateDetails.LocalFilename) || string.IsNullOrEmpty(updateDetails.DownloadFolder))
            {
                logger.Log("Update download - no folder / filename specified");
                return;
            }
            _downloadTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    logger.Log("Update download will start now");

                    if (!Directory.Exists(updateDetails.DownloadFolder))
                    {
                        Directory.CreateDirectory(updateDetails.DownloadFolder);
                    }

                    string localFile = Path.Combine(updateDetails.DownloadFolder, updateDetails.LocalFilename);
                    WebClient client = new WebClient();
                    // An existing file with the same name is overwritten.
                    client.DownloadFile(updateDetails.Url, localFile);

                    logger.Log("Update Download complete");

                    string downloadedHash = GetSHA256FileHash(localFile);
                    // The comparison ignores case because the local digest is lowercase, while the
                    // service's value may be uppercase.
                    if (string.Compare(updateDetails.Hash, downloadedHash, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        logger.Log("ERROR - Update Hash mismatch. Update will not be applied");
                        // A mismatched file is removed, and onDownloadComplete is not called.
                        File.Delete(localFile);
                    }
                    else
                    {
                        onDownloadComplete();
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError("Exception when downloading update", ex);
                }
                finally
                {
                    // Cleared whether the download succeeded, mismatched or threw.
                    _downloadTask = null;
                }
            });
        }

        

        /// <summary>
        /// BitConverter gives "AB-01-…"; removing the dashes and lowercasing gives "ab01…", which
        /// is 64 hex characters for a SHA-256 digest.
        /// </summary>
        private string GetSHA256FileHash(string filePath)
        {
            byte[] hash;
            SHA256CryptoServiceProvider sha = new SHA256CryptoServiceProvider();

            using (Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                hash = sha.ComputeHash(stream);
            }

            string hashString = BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
            return hashString;
        }

        /// <summary>
        /// Returns an empty string when the parent or the child is missing, so callers can test
        /// with IsNullOrEmpty instead of null checks.
        /// </summary>
        static string GetElementValue(XElement parent, string child)
        {
            if (parent != null)
            {
                var foundChildElement = parent.Element(child);
                if (foundChildElement != null)
                    return foundChildElement.Value;
            }
            return string.Empty;
        }
    }
}
