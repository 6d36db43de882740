/*
 * Two shapes for transcoding progress: a plain model with progress counters, status flags and a
 * creation time, and a data contract with a job id, video length, output paths, progress and
 * exception text.
 */
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.TranscodingService
{
    /// <summary>
    /// Carries no DataContract attribute, so it stands outside the attributed contract below.
    /// </summary>
    public class TranscodingResultModel
    {
        public System.Guid MediaID { get ; set; }
        public int TranscodingProgress { get; set; }
        public decimal MergingProgress { get; set; }
        public string Message { get; set; }
        public bool IsProcessCompleted { get; set; }
        public int ProcessId { get; set; }
        public int UploadMediaProgress { get; set; }
        public int TranscodingOperationType { get; set; }
        public bool IsError { get; set; }
        public System.DateTime CreatedDate { get; set; }
    }

    /// <summary>
    /// With no Namespace given, the serializer falls back to a default namespace built from the CLR
    /// namespace.
    /// </summary>
    [DataContract]
    public class TranscodingStatusResponse
    {
        [DataMember]
        public string TranscodingJobId { get; set; }
        [DataMember]
        public long VideoLengthSeconds { get; set; }
        [DataMember]
        public string TranscodedVideoPath { get; set; }
        [DataMember]
        public string TranscodedVideoSmallThumbnailPath { get; set; }
        [DataMember]
        public string TranscodedVideoBigThumbnailPath { get; set; }
        [DataMember]
        public int Progress { get; set; }
        [DataMember]
        public int ElapsedTimeSeconds { get; set; }
        [DataMember]
        public string Exception { get; set; }
    }
}
