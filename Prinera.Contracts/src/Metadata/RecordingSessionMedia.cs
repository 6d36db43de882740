/*
 * Describes one media item of a recording session: its type, upload state, natural size, device
 * and a path relative to the configured media storage location.
 */
using System;
using System.IO;

namespace Prinera.Contracts.Metadata
{
    [Serializable]
    public class RecordingSessionMedia
    {
        public string ID { get; set; }

        public MediaType MediaType { get; set; }

        public UploadState UploadState { get; set; }

        public int MediaNaturalWidth { get; set; }

        public int MediaNaturalHeight { get; set; }

        public string RelativePath { get; set; }

        public string DeviceName { get; set; }

        public long StartTime { get; set; }

        public string GetFullFilePath()
        {
            // Path.Combine returns RelativePath alone when it is already rooted, so an absolute
            // path bypasses MEDIA_STORAGE_LOCATION.
            return Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), RelativePath);
        }

        public static RecordingSessionMedia CreateCopy(RecordingSessionMedia source)
        {
            // Null in gives null out, so it can be used directly in a Select over an array.
            if (source == null)
                return null;

            return source.MemberwiseClone() as RecordingSessionMedia;
        }
    }
}
