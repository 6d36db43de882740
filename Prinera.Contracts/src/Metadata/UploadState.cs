/*
 * Upload status of a session, stored as an int: 0 not uploaded, 1 uploaded, 2 uploading.
 */
namespace Prinera.Contracts.Metadata
{
    public enum UploadState : int
    {
        NotUploaded,
        Uploaded,
        Uploading
    }
}
