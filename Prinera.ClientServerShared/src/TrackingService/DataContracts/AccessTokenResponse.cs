/*
 * Data contract describing an issued token: its start and expiry times, an expiry type, the token
 * itself, and the partner name and secret.
 */
using System;
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.TrackingService.DataContracts
{
    [DataContract(Namespace = "http://www.mediahub.example/services/namespace/TrackingService")]
    public class AccessTokenResponse
    {
        [DataMember]
        public DateTime AccessStartDate { get; set; }
        [DataMember]
        public DateTime Expiry { get; set; }
        /// <summary>
        /// Free text; nothing here limits its values.
        /// </summary>
        [DataMember]
        public string ExpiryType { get; set; }
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public string PartnerName { get; set; }
        [DataMember]
        public string Secret { get; set; }
    }
}
