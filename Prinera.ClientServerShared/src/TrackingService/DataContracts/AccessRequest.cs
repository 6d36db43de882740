/*
 * Data contract carrying a partner name and secret; the attribute's namespace must match on both
 * ends for serialization to work.
 */
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.TrackingService.DataContracts
{
    [DataContract(Namespace = "http://www.mediahub.example/services/namespace/TrackingService")]
    public class AccessRequest
    {
        [DataMember]
        public string PartnerName { get; set; }
        [DataMember]
        public string Secret { get; set; }
    }
}
