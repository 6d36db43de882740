/*
 * Describes a whole recording session and ties it to files under MEDIA_STORAGE_LOCATION: a folder
 * named by SessionID, plus a SessionID.xml file that DeleteResources also removes. The Recordings
 * array drives most members, and its first entry acts as the primary media that picks the
 * thumbnail and the validity rules. Thumbnail, UploadStatus, GetSessionSize and IsMetadataValid
 * read the disk or the array on every call. SaveToFile and LoadFromFile are generic XmlSerializer
 * helpers.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace Prinera.Contracts.Metadata
{
    [Serializable]
    public class RecordingSessionMetadata
    {
        public RecordingSessionMetadata()
        {
            // ExtensionData starts as an empty bag so values can be stored without a null check.
            ExtensionData = new AdditionalMetadata();
        }

        public int MetadataVersion { get; set; }

        public string SessionID { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public DateTime CapturedOn { get; set; }

        public DateTime LastModified { get; set; }

        public double Duration { get; set; }

        /// <summary>
        /// Get a thumbnail image that represents this recording session.
        /// </summary>
        public BitmapImage Thumbnail
        {
            get
            {
                // Any failure, including an empty Recordings array or a missing slide folder, is
                // swallowed and the getter returns null.
                try
                {
                    var mediaInfo = Recordings.First();

                    // First choice is a jpg named after the primary media ID inside the session
                    // folder.
                    var thumbFilePath = Path.Combine(Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), SessionID), mediaInfo.ID + ".jpg");
                    if (File.Exists(thumbFilePath))
                    {
                        var thumbImg = new BitmapImage();
                        thumbImg.BeginInit();
                        thumbImg.UriSource = new Uri(thumbFilePath);
                        // OnLoad reads the whole image during EndInit, so the file is not kept
                        // open afterwards.
                        thumbImg.CacheOption = BitmapCacheOption.OnLoad;
                        thumbImg.EndInit();

                        return thumbImg;
                    }

                    if (mediaInfo.MediaType == MediaType.Audio)
                    {
                        var thumbImg = new BitmapImage();
                        thumbImg.BeginInit();
                        thumbImg.UriSource = new Uri("pack://application:,,,/Styles.Prinera;component/Styles/Images/AudioWaveform.png");
                        thumbImg.CacheOption = BitmapCacheOption.OnLoad;
                        thumbImg.EndInit();

                        return thumbImg;
                    }

                    if (mediaInfo.MediaType == MediaType.Presentation)
                    {
                        // For a presentation the primary media path is a folder whose
                        // PRESENTATION_SLIDE_FOLDER subfolder holds slide images; whichever file
                        // Directory.GetFiles lists first becomes the thumbnail.
                        var slideImageDir = Path.Combine(mediaInfo.GetFullFilePath(), AppSettings.Instance.GetValue<string>("PRESENTATION_SLIDE_FOLDER"));

                        if (!Directory.Exists(slideImageDir))
                            throw new Exception("PPT Slides don't exist");

                        var slideImages = Directory.GetFiles(slideImageDir);
                        if (slideImages.Any())
                        {
                            var thumbImg = new BitmapImage();
                            thumbImg.BeginInit();
                            thumbImg.UriSource = new Uri(slideImages.First());
                            thumbImg.CacheOption = BitmapCacheOption.OnLoad;
                            thumbImg.EndInit();

                            return thumbImg;
                        }
                    }
                }
                catch (Exception)
                {
                }

                return null;
            }
        }

        public UploadState UploadStatus
        {
            get
            {
                // Any Uploading item wins at once; otherwise one NotUploaded item makes the
                // session NotUploaded, and any other state counts as done. An empty array gives
                // Uploaded and a null one throws; for example Uploaded, NotUploaded gives
                // NotUploaded.
                var someFinished = true;
                foreach (var recording in Recordings)
                {
                    if (recording.UploadState == UploadState.Uploading)
                    {
                        return UploadState.Uploading;
                    }
                    
                    if (recording.UploadState == UploadState.NotUploaded)
                    {
                        someFinished = false;
                    }
                }

                if (!someFinished)
                {
                    return UploadState.NotUploaded;
                }

                return UploadState.Uploaded;
            }
        }

        public string URL { get; set; }

        public RecordingSessionMedia[] Recordings { get; set; }

        public RecordingSessionClientMetaData ClientData { get; set; }

        public AdditionalMetadata ExtensionData { get; set; }

        public long GetSessionSize()
        {
            var sessionDir = new DirectoryInfo(Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), SessionID));

            // Sums only files directly inside the session folder, not its subfolders; a missing
            // folder throws DirectoryNotFoundException.
            return sessionDir.GetFiles().Sum(x => x.Length);
        }

        public void DeleteResources()
        {
            var sessionDir = Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), SessionID);
            // The recursive delete runs first; if the folder is missing it throws and the xml file
            // is left in place, while File.Delete does nothing for a missing file.
            Directory.Delete(sessionDir, true);

            var mediaInfoXmlFile = Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), SessionID + ".xml");
            File.Delete(mediaInfoXmlFile);
        }

        public RecordingSessionMetadata CreateCopy()
        {
            var copy = MemberwiseClone() as RecordingSessionMetadata;

            if (copy != null)
            {
                // MemberwiseClone shares references, so Recordings and ClientData get their own
                // copies while ExtensionData stays shared; Select throws if Recordings is null.
                copy.Recordings = Recordings.Select(RecordingSessionMedia.CreateCopy).ToArray();

                copy.ClientData = ClientData != null ? ClientData.CreateCopy() : null;
            }

            return copy;
        }

        public virtual bool IsMetadataValid()
        {
            if (Recordings == null || Recordings.Length == 0)
            {
                return false;
            }

            var sessionDir = Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), SessionID);
            if (!Directory.Exists(sessionDir))
            {
                return false;
            }

            // When the first item is audio, only the media files themselves must exist.
            if (Recordings[0].MediaType == MediaType.Audio)
            {
                return Recordings.All(media => File.Exists(media.GetFullFilePath()));
            }

            //Only presentation allows no webcam
            bool onlySpeakerAllowed = Recordings.Any(x => x.MediaType == MediaType.Presentation);
            if (onlySpeakerAllowed)
            {
                // For presentation sessions the first recording's path must be a folder, while
                // every later one must be a file.
                if (!Directory.Exists(Recordings.First().GetFullFilePath()))
                {
                    return false;
                }

                return Recordings.Skip(1).All(media => File.Exists(media.GetFullFilePath()));
            }

            // Otherwise each item needs its file plus two images named by its ID in the session
            // folder: for ID "cam1", cam1.jpg and cam1web.jpg.
            return Recordings.All(media => File.Exists(Path.Combine(sessionDir, media.ID + ".jpg"))
                                           && File.Exists(Path.Combine(sessionDir, media.ID + "web.jpg"))
                                           && File.Exists(media.GetFullFilePath()));
        }

        public virtual RecordingSessionMedia GetPrimaryMediaInfo()
        {
            // The primary media is the first recording; First throws on an empty array.
            return Recordings.First();
        }

        public virtual string GetPrimaryMediaFile()
        {
            return Recordings.First().GetFullFilePath();
        }

        #region Methods
        /// <summary>
        /// Saves the given instance.
        /// </summary>
        /// <typeparam name="T"> The type.</typeparam>
        /// <param name="instance"> The instance.</param>
        /// <param name="file"> The file.</param>
        public static void SaveToFile<T>(T instance, string file)
        {
            var serializer = new XmlSerializer(typeof(T));
            
            // StreamWriter creates the file or overwrites an existing one.
            using (var stream = new StreamWriter(file))
            {
                serializer.Serialize(stream, instance);
            }
        }

        /// <summary>
        /// Loads the given instance from a file.
        /// </summary>
        /// <typeparam name="T"> The type </typeparam>
        /// <param name="file"> The file.</param>
        /// <returns> The loaded instance.</returns>
        public static T LoadFromFile<T>(string file) where T : class
        {
            var serializer = new XmlSerializer(typeof(T));
            
            using (var stream = new StreamReader(file))
            {
                // Missing files and malformed XML are not caught and reach the caller.
                return serializer.Deserialize(stream) as T;
            }
        }
        #endregion
    }
}
