/*
 * Data contract pairing a token string with a nonce, serialized under the same namespace as the
 * other tracking contracts.
 */
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.TrackingService.DataContracts
{
    [DataContract(Namespace = "http://www.mediahub.example/services/namespace/TrackingService")]
    public class AccessToken
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public string Nonce { get; set; }
    }
}
