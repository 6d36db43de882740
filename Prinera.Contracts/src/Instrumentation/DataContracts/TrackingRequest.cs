/*
 * Body posted to the track endpoint: a fresh GUID as TrackingId, the data set's JSON as
 * TrackingInfo, and the access token.
 */
using System.Runtime.Serialization;

namespace Prinera.Contracts.Instrumentation.DataContracts
{
	[DataContract(Name = "TrackingRequest", Namespace = "http://www.prinera.example/services/namespace/TrackingService")]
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
