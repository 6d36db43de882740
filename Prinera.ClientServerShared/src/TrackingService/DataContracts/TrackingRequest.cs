/*
 * Data contract sending a tracking id and its info together with an AccessToken, which serializes
 * as a nested child element.
 */
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.TrackingService.DataContracts
{
    [DataContract(Namespace = "http://www.mediahub.example/services/namespace/TrackingService")]
    public class TrackingRequest
    {
        [DataMember]
        public string TrackingId { get; set; }
        [DataMember]
        public string TrackingInfo { get; set; }
        [DataMember]
        public AccessToken Token { get; set; }
    }
}
