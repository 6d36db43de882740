/*
 * Token and nonce carried inside a TrackingRequest; InstrumentationLogger sets Nonce to a new GUID
 * on each upload.
 */
using System.Runtime.Serialization;

namespace Prinera.Contracts.Instrumentation.DataContracts
{
	[DataContract(Name = "AccessToken", Namespace = "http://www.prinera.example/services/namespace/TrackingService")]
	public class AccessToken
	{
		[DataMember]
		public string Token { get; set; }
		[DataMember]
		public string Nonce { get; set; }
	}
}
