/*
 * Carries one stored file's size, hash text and path or URI.
 */
namespace Prinera.RemoteStorage
{
    public class MediaStorageFileInfo
    {
        public string Md5Hash { get; set; }
        public long FileSizeBytes { get; set; }
        public string MediaFilePathOrUri { get; set; }
    }
}
