/*
 * Contract for uploading recording sessions and then tracking, aborting, clearing or listing them
 * by session id, with Init and Shutdown bracketing its use.
 */
using Prinera.Contracts.Metadata;

namespace Prinera.Contracts.Interfaces.MediaUploads
{
    /// <summary>
    /// None is the zero value, so an unset result reads as None.
    /// </summary>
    public enum UploadResult
    {
        None,
        Success,
        Error,
        Cancelled
    }
    
    public interface IUploader
    {
        void Upload(RecordingSessionMetadata metadata);

        UploadProgress[] GetAllProgress();
        
        UploadProgress GetProgress(string session);

        void Abort(string session);

        void RemoveSuccessful(string session);

        bool IsUploading(string session);
        
        string[] OnGoingUploads();

        void Shutdown();

        void Init();
    }
}
