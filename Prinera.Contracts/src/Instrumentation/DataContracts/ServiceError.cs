/*
 * Error part of a service reply; InstrumentationLogger treats a Code of 0 as success and otherwise
 * puts Code and Details into an exception message.
 */
using System.Runtime.Serialization;

namespace Prinera.Contracts.Instrumentation.DataContracts
{
	[DataContract(Name = "ServiceError", Namespace = "http://www.prinera.example/services/namespace/ServiceError")]
	public class ServiceError
	{
		[DataMember]
		public int Code;
		[DataMember]
		public string Details;
	}
}
