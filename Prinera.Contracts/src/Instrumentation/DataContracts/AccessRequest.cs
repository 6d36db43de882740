/*
 * Request body posted to the tracking service's authorize endpoint, written as XML by
 * DataContractSerializer under the contract namespace.
 */
using System.Runtime.Serialization;

namespace Prinera.Contracts.Instrumentation.DataContracts
{
	[DataContract(Name = "AccessRequest", Namespace = "http://www.prinera.example/services/namespace/TrackingService")]
	public class AccessRequest
	{
		[DataMember]
		public string PartnerName { get; set; }

		[DataMember]
		public string Secret { get; set; }
	}
}
