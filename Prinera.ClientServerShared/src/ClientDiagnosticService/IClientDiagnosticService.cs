using System.IO;
using System.ServiceModel;
using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.ServiceClient;
using Prinera.ClientServerShared.ServiceResponse;

namespace Prinera.ClientServerShared.ClientDiagnosticService
{
	/// <summary>
	/// Interface to report product crash reports and log files - this service does not require a security token (both crash report and logs
	/// may be sent even by the halted un-authenticated client)
	/// </summary>
	[ServiceContract(Namespace = "http://www.prinera.com/services/namespace/IClientDiagnosticService")]
	public interface IClientDiagnosticService
	{
		/// <summary>
		/// These calls are expected to work without a valid token.
		/// </summary>
		[OperationContract]
		SimpleServiceResponse SendCrashReport(CrashReportData crashReportData);

		/// <summary>
		/// The dump is sent as a raw stream, which needs a binding that supports streamed transfer.
		/// </summary>
		[OperationContract]
		SimpleServiceResponse SendCrashDump(Stream crashDumpFileStream);

		[OperationContract]
		SimpleServiceResponse SendProductLog(LogReportData productLogData);
	}

	/// <summary>
	/// Client side proxy for the diagnostic WCF service
	/// </summary>
	public interface IClientDiagnosticServiceProxyREST :IRESTfulServiceProxy, IPingableService
	{
		/// <summary>
		/// Correlation back to a logging or diagnostic entry object. Allows to track the exact issue
		/// </summary>
		System.Guid IssueId
		{
			get;
			set;
		}

		/// <summary>
		/// Report a crash to the support team.
		/// </summary>
		/// <param name="crashReportData"></param>
		SimpleServiceResponse SendCrashReport(CrashReportData crashReportData);

		/// <summary>
		/// Report a crash dump to the support team.
		/// </summary>
		/// <param name="crashDumpFileStream"></param>
		SimpleServiceResponse SendCrashDump(Stream crashDumpFileStream);

		/// <summary>
		/// Report product log to the support team.
		/// </summary>
		/// <param name="productLogData"></param>
		SimpleServiceResponse SendProductLog(LogReportData productLogData);
	}
}
