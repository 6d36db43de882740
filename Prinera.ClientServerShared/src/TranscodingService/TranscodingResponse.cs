/*
 * Data contract returning the media id of a transcoding job as one string.
 */
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.TranscodingService
{
    [DataContract(Namespace = "http://www.mediahub.example/services/namespace/TranscondingResponse")]
    public class TranscodingResponse
    {
        [DataMember]
        public string MediaId { get; set; }
    }
}
