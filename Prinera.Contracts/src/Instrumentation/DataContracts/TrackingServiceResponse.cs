/*
 * Reply to a tracking upload, read from XML through InstrumentationLogger's contract deserializer;
 * Error is its only mapped member.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Prinera.Contracts.Instrumentation.DataContracts
{
	[KnownType(typeof(List<string>))]
	[DataContract(Name = "SimpleServiceResponse", Namespace = "http://www.prinera.example/services/namespace/SimpleServiceResponse")]
	public class TrackingServiceResponse
	{
		[DataMember]
		public ServiceError Error;

		/// <summary>
		/// Only objects built in code get this default error with Code 0. DataContractSerializer
		/// does not run constructors, so a deserialized response has an Error only if the XML
		/// supplies one.
		/// </summary>
		public TrackingServiceResponse()
		{
			Error = new ServiceError();
		}

		public static TrackingServiceResponse GetResponseObject(string xmlResponse)
		{
			try
			{
				return InstrumentationLogger.DeSerializeXMLWithContractSerializer<TrackingServiceResponse>(xmlResponse);
			}
			catch (Exception)
			{
				// Any failure yields null, so callers must check for it before reading Error.
				return null;
			}
		}
	}
}
