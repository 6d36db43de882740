/*
 * Reply from the authorize endpoint. InstrumentationLogger.GetToken reads only Token and passes it
 * into the tracking request's AccessToken, leaving the date, expiry and partner members unused
 * here.
 */
using System;
using System.Runtime.Serialization;

namespace Prinera.Contracts.Instrumentation.DataContracts
{
	[DataContract(Name = "AccessTokenResponse", Namespace = "http://www.prinera.example/services/namespace/TrackingService")]
	public class AccessTokenResponse
	{
		[DataMember]
		public DateTime AccessStartDate { get; set; }
		[DataMember]
		public DateTime Expiry { get; set; }
		[DataMember]
		public string ExpiryType { get; set; }
		[DataMember]
		public string Token { get; set; }
		[DataMember]
		public string PartnerName { get;set; }
		[DataMember]
		public string Secret { get; set; }
	}
}
