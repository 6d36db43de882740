/*
 * Data contract describing a transcoding job by source and destination video paths and a file id,
 * on top of what AuthorizedRequest carries.
 */
using System.Runtime.Serialization;
using Prinera.ClientServerShared.MediaService.DataContracts;
using System.Xml.Serialization;

namespace Prinera.ClientServerShared.TranscodingService
{
    /// <summary>
    /// These three members serialize under this namespace, separate from the base class's
    /// namespace.
    /// </summary>
    [DataContract(Namespace = "http://www.mediahub.example/services/namespace/TranscodingRequestNS")]
    public class TranscodingRequest : AuthorizedRequest
    {
        [DataMember]
        public string SourceVideoFilePath { get; set; }
        [DataMember]
        public string DestinationVideoFilePath { get; set; }
        [DataMember]
        public string FileId { get; set; }        
    }
}
