using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using Prinera.ClientServerShared.Utilities;
using System.ComponentModel;
using Prinera.Contracts.Metadata;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Class to read Media meta data file
    /// </summary>
    public class MediaMetadataFileReader<T> : IMediaMetadataFileReader<T>
    {
        /// <summary>
        /// Get or Set media content type
        /// </summary>
        public string MediaFolderLocation { get; set; }

        /// <summary>
        /// Each *.xml file names a recording. Its .mp4, .jpg and Web.jpg companions share the same
        /// base path, for example "a\rec1.xml" gives "a\rec1.mp4".
        /// </summary>
        public List<T> GetMetadatafiles(out NameValueCollection fileErrors)
        {
            // This throws before any scan when the folder is null or empty; a missing folder
            // throws from Directory.GetFiles, which is not caught.
            ArgumentHelper.CheckNotNullOrEmpty("MediaFolderLocation", this.MediaFolderLocation);

            var metadatafiles = new List<T>();
            fileErrors = new NameValueCollection();
            var progressMetadatafiles = new List<T>();

            // Throttle - to control how often we are notifying the client through OnGetMetadatafilesProgressChanged
            string[] files = Directory.GetFiles(this.MediaFolderLocation, "*.xml");
            for (int i = 0; i < files.Length; i++)
            {
                var file = string.Empty;
                try
                {
                    file = files[i];
                    // Deserializing comes before the .mp4 check, so an unreadable xml file is
                    // recorded in fileErrors and is not deleted, even when its media file is
                    // missing.
                    T metadatafile = Serialization.DeSerializeXML<T>(File.ReadAllText(file));
                    var mediaFile = string.Format("{0}.mp4", file.Substring(0, file.LastIndexOf('.')));
                    var jpgMediaFile = string.Format("{0}.jpg", file.Substring(0, file.LastIndexOf('.')));
                    var webcamJpgMediaFile = string.Format("{0}Web.jpg", file.Substring(0, file.LastIndexOf('.')));

                    // If mp4 file does not exist, then we will delete all other corresponding files - xml, jpg, WebCam.jpg
                    if (File.Exists(mediaFile))
                    {
                        metadatafiles.Add(metadatafile);
                        progressMetadatafiles.Add(metadatafile);
                    }
                    else
                    {
                        // A metadata file without its .mp4 is treated as orphaned, and its xml and
                        // both images are deleted.
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                        if (File.Exists(jpgMediaFile))
                        {
                            File.Delete(jpgMediaFile);
                        }
                        if (File.Exists(webcamJpgMediaFile))
                        {
                            File.Delete(webcamJpgMediaFile);
                        }
                    }

                    // Provide notification after handling 4 metadata files and reinitialize progressMetadatafiles to new list
                    if (i%_progressReportThrottle == 0)
                    {
                        var e = new ProgressChangedEventArgs((int)((double)i * 100 / files.Length), progressMetadatafiles);
                        this.OnGetMetadatafilesProgressChanged(e);
                        progressMetadatafiles = new List<T>();
                    }
                }
                catch (Exception ex)
                {
                    // An exception also skips the throttle check, so progress for that index is
                    // not reported. The file key is the empty string if files[i] itself failed.
                    fileErrors.Add(file, ex.Message);
                }
            }

            // Final Notification
            ProgressChangedEventArgs args = new ProgressChangedEventArgs(100, progressMetadatafiles.Count == 0 ? null : progressMetadatafiles);
            this.OnGetMetadatafilesProgressChanged(args);

            return metadatafiles;
        }

        public T ParseFile(string file)
        {
            try
            {
                return Serialization.DeSerializeXML<T>(File.ReadAllText(file));
            }
            catch (Exception)
            {
                // Any read or parse failure returns default(T), which is null for reference types,
                // so callers cannot tell the cause.
                return default(T);
            }
        }

        /// <summary>
        /// Event Handler to notify progress changes
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> GetMetadatafilesProgressChanged;

        /// <summary>
        /// Event invocation for Meta Data
        /// </summary>
        /// <param name="eventArg">Parameter of type T</param>
        protected void OnGetMetadatafilesProgressChanged(ProgressChangedEventArgs eventArg)
        {
            if (GetMetadatafilesProgressChanged != null)
            {
                GetMetadatafilesProgressChanged(this, eventArg);
            }
        }

        // Number of operations before firing OnGetMetadatafilesProgressChanged
        private const int _progressReportThrottle = 4;
    }
}
