/*
 * Carries a product log text with the user's contact, description and the client's system details
 * for SendProductLog. Like CrashReportData, it derives from AuthorizedRequest and fills
 * TotalMemory itself.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using Prinera.ClientServerShared.MediaService.DataContracts;

namespace Prinera.ClientServerShared.ClientDiagnosticService
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/LogReportData")]
	public class LogReportData : AuthorizedRequest
	{
		public LogReportData()
		{
			// Snapshots the constructing process's private memory in bytes, stored as a double. On
			// deserialization the constructor is skipped, so the sender's value survives.
			this.TotalMemory = Process.GetCurrentProcess().PrivateMemorySize64;
		}

		[DataMember]
		public string Log
		{
			get;
			set;
		}

		[DataMember]
		public string UserEmail
		{
			get;
			set;
		}


		[DataMember]
		public string UserDescription
		{
			get;
			set;
		}


		[DataMember]
		public string OperatingSystem
		{
			get;
			set;
		}


		[DataMember]
		public string OSServicePack
		{
			get;
			set;
		}


		[DataMember]
		public double TotalMemory
		{
			get;
			set;
		}


		[DataMember]
		public string DotNetVersion
		{
			get;
			set;
		}


		[DataMember]
		public string ClientVersion
		{
			get;
			set;
		}
	}
}
