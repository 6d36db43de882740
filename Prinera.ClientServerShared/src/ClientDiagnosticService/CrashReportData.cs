/*
 * Describes one client crash: the error text and stack, the user's contact and description, and
 * the client's system and version details. It derives from AuthorizedRequest, so it also carries
 * an authorization token.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using Prinera.ClientServerShared.MediaService.DataContracts;

namespace Prinera.ClientServerShared.ClientDiagnosticService
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/CrashReportData")]
	public class CrashReportData : AuthorizedRequest
	{
		public CrashReportData()
		{
			// Records this process's private memory in bytes when the object is built.
			// Data-contract deserialization skips constructors, so a received object keeps the
			// sender's value.
			this.TotalMemory = Process.GetCurrentProcess().PrivateMemorySize64;
		}

		[DataMember]
		public string ErrorMessage
		{
			get;
			set;
		}

		[DataMember]
		public string ExceptionStack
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
