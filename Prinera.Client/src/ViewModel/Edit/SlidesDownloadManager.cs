/*
 * Syncs the slide templates to disk. It fetches the template list from the resolved
 * IVideoTemplates service, writes it as list.xml in the slides folder, then saves each template's
 * image there as "<ID><extension>", skipping files whose size and hash already match. Progress is
 * raised once per template and again at 100, followed by the completed event; any exception raises
 * the error event instead. A ConnectionStatus handler is attached for the run and raises the error
 * event if the network drops.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.ClientServerShared.Utilities.Encryption;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;
using Prinera.Logger;
using Prinera.Utilities.Localization;
using Prinera.Utilities.Networking;
using Microsoft.Practices.Unity;
using Prinera.ClientServerShared.Utilities;

namespace Prinera.Client.ViewModel.Edit
{
    public class SlidesDownloadManager
    {
        public event EventHandler<System.EventArgs> SlidesDownloadCompleted;
        public event EventHandler<System.EventArgs> SlidesDownloadError;
        public event EventHandler<MediaEditProgressChangedEventArgs> SlidesDownloadProgress;

        /// <summary>
        /// Becomes true only after a run finishes; a failed run leaves it at its previous value.
        /// </summary>
        public bool SlidesDownloaded { get; private set; }

        private static SlidesDownloadManager _instance;

        public static SlidesDownloadManager Instance
        {
            // Created on first access and shared afterwards; the private constructor leaves no
            // other way to build one.
            get { return _instance ?? (_instance = new SlidesDownloadManager()); }
        }

        private SlidesDownloadManager()
        {
            SlidesDownloaded = false;
        }

        public void PerformSlidesDownload()
        {
            ConnectionStatus.AvailabilityChanged += OnNetworkAvailabilityChanged;
            try
            {
                var slideFolderName = LocalizationManager.GetValue("S_SlidesFolderName");
                var saveFolder = Path.Combine(AppSettings.Instance.UserWorkingDirectory, slideFolderName);
                var urls = AppComposer.Resolve<IVideoTemplates>();
                var templates = urls.GetVideoTemplates();
                if( templates == null )
                {
                    // A null list goes to the catch below like any other failure.
                    throw new Exception("Empty set of video templates");
                }

                // write the new settings
                var data = Serialization.SerializeXML<VideoTemplateCollection>( templates );
                Directory.CreateDirectory(saveFolder);
                // Writes list.xml before any image is fetched, so SlideCollection may read
                // templates whose images are not yet on disk.
                File.WriteAllText(Path.Combine(saveFolder, "list.xml"), data );

                var progress = 0.0d;
                // Example: 4 templates give 25 per step. With none, 100.0 / 0 is positive infinity
                // for doubles, the loop is skipped and only the final 100 is reported.
                var inc = 100.0 / templates.VideoTemplates.Length;
                foreach (var template in templates.VideoTemplates)
                {
                    var url = template.Image.DownloadUrl;
                    var dot = url.LastIndexOf( '.' );
                    var ext = url.Substring(dot);
                    var savePath = Path.Combine(saveFolder, template.ID + ext);
                    // A template whose path would leave the slides folder is skipped but still
                    // counts toward progress.
                    if (!IsInsideFolder(saveFolder, savePath))
                    {
                        progress += inc;
                        OnSlideDownloadProgress(progress);
                        continue;
                    }
                    var needDownload = true;
                    if (File.Exists(savePath))
                    {
                        var info = new FileInfo(savePath);
                        // A file is reused only when its size equals the listed size and its hash
                        // matches; SHA256 is used when the template gives one, otherwise MD5, both
                        // compared ignoring case.
                        if (info.Length == template.Image.Size)
                        {
                            // check for the hash
                            if (string.IsNullOrEmpty(template.Image.SHA256))
                            {
                                var hash = MD5HashHelper.GetFileHash(savePath);
                                if (0 == string.Compare(template.Image.MD5, hash, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    needDownload = false;
                                }
                            }
                            else
                            {
                                var hash256 = GetSHA256FileHash(savePath);
                                if (0 == string.Compare(template.Image.SHA256, hash256, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    needDownload = false;
                                }
                            }
                        }
                    }

                    if (needDownload)
                    {
                        WebClient webClient = new WebClient();
                        // DownloadFile blocks until done and overwrites savePath; a failure throws
                        // and ends the whole run in the catch below, leaving later templates
                        // undone.
                        webClient.DownloadFile(template.Image.DownloadUrl, savePath);
                    }
                    
                    progress += inc;
                    OnSlideDownloadProgress( progress );
                }

                // Forces a final 100 regardless of how the per-step values summed and rounded.
                OnSlideDownloadProgress(100); // make sure its all the way on

                SlidesDownloaded = true;

                ConnectionStatus.AvailabilityChanged -= OnNetworkAvailabilityChanged;
                if (SlidesDownloadCompleted != null)
                {
                    SlidesDownloadCompleted(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                // The error event fires and only the exception message is logged; nothing is
                // rethrown to the caller.
                if (SlidesDownloadError != null)
                {
                    SlidesDownloadError(this, new EventArgs());
                }
                AppComposer.Resolve<ILogger>().Log(ex.Message);
            }
            finally
            {
                ConnectionStatus.AvailabilityChanged -= OnNetworkAvailabilityChanged;    
            }
        }

        private void OnSlideDownloadProgress(double progress)
        {
            if (SlidesDownloadProgress != null)
            {
                // Convert.ToInt32 rounds half to even: with 8 templates the steps 12.5 and 37.5
                // report 12 and 38.
                SlidesDownloadProgress(this, new MediaEditProgressChangedEventArgs( Convert.ToInt32(progress) ));
            }
        }

        private void OnNetworkAvailabilityChanged(object sender, ConnectionStatusChangedEventArgs connectionStatusChangedEventArgs)
        {
            // The handler removes itself on the first availability change and raises the error
            // event only if the network is now unavailable; the download loop itself keeps
            // running.
            ConnectionStatus.AvailabilityChanged -= OnNetworkAvailabilityChanged;
            if (!ConnectionStatus.IsAvailable)
            {
                if (null != SlidesDownloadError)
                {
                    SlidesDownloadError(this, new EventArgs());
                }
            }
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // Same check as in SlideCollection: the resolved path must begin with the folder's
            // full path plus one separator, ignoring case.
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private string GetSHA256FileHash(string filePath)
        {
            byte[] checkSum;
            using (SHA256CryptoServiceProvider sha256 = new SHA256CryptoServiceProvider())
            {
                using (Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    checkSum = sha256.ComputeHash(stream);

                }

                //Convert the checksum value into a readable string
                string computedCheckSum = BitConverter.ToString(checkSum);
                // The hash becomes lowercase hex without dashes; the caller compares ignoring case
                // anyway.
                return computedCheckSum.Replace("-", string.Empty).ToLower();
            }
        }

    }

}
