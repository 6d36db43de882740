/*
 * REST client for the diagnostic service. SendCrashReport and SendProductLog serialize the report
 * to XML with the data-contract serializer, wrap its UTF-8 bytes in a MemoryStream and POST them
 * to ServiceEndpountUri plus a route suffix. The current IssueId travels in a ServiceIssueMessage
 * header identified by the IssueIdRequest header id. Both ServiceEndpountUri and IssueId must be
 * set before a send, and each send builds a new ServiceProxyBaseREST. Ping, CancelOperation and
 * SendCrashDump are not supported and throw NotSupportedException.
 */
using System;
using System.IO;
using System.Text;
using Prinera.ClientServerShared.ClientDiagnosticService;
using Prinera.ClientServerShared.ClientDiagnosticService.MessageContract;
using Prinera.ClientServerShared.ServiceResponse;
using Prinera.ClientServerShared.Utilities;
using static Prinera.ClientServerShared.Utilities.REST;

namespace Prinera.ClientServerShared.ServiceClient.Proxy
{
    public class ClientDiagnosticServiceProxyREST : IClientDiagnosticServiceProxyREST, IRESTfulServiceProxy, IPingableService
    {
        public ClientDiagnosticServiceProxyREST()
        {
        }

        //------------------------------------------
        // IRESTfulServiceProxy implementation
        //------------------------------------------
        public string ServiceEndpountUri
        {
            set;
            get;
        }
        /// <summary>
        /// Cancelling is not possible for this client, so any caller that cancels through
        /// IRESTfulServiceProxy gets NotSupportedException.
        /// </summary>
        public void CancelOperation() { throw new NotSupportedException(); }

        //------------------------------------------
        // IClientDiagnosticServiceProxyREST
        //------------------------------------------
        public Guid IssueId
        {
            get;
            set;
        }

        //------------------------------------------
        // IPingableService Methods
        //------------------------------------------
        public SimpleServiceResponse Ping(string pingContext)
        {
            // Ping always throws NotSupportedException, so this client cannot be used to probe
            // whether the service is reachable.
            throw new NotSupportedException();
        }

        //------------------------------------------
        // IClientDiagnosticService Methods
        //------------------------------------------
        public SimpleServiceResponse SendCrashReport(CrashReportData crashReportData)
        {
            // The endpoint must be non-empty before anything is serialized or sent.
            ArgumentHelper.CheckNotNullOrEmpty("ServiceEndpountUri", ServiceEndpountUri);
            ArgumentHelper.CheckNotNull<Guid>("IssueId", IssueId);

            string requestHash;

            // Serialization happens before the stream is built; the whole XML document is held in
            // memory as a string and then as a byte array.
            string payload = Serialization.SerializeXMLWithContractSerializer<CrashReportData>(crashReportData, out requestHash);

            // Convert serialized payload to stream
            using (Stream serviceMessagePostPayload = 
                    new MemoryStream(Encoding.UTF8.GetBytes(payload.ToCharArray())))
            {
                // Initialize Rest DignosticService request header
                ServiceIssueMessage crashReportHeader = new ServiceIssueMessage();
                // The issue id is sent as a request header rather than inside the XML body, so the
                // same body format can be posted for different issues.
                crashReportHeader.IssueId = IssueId;

                // Send crash report
                ServiceProxyBaseREST<ServiceIssueMessage, SimpleServiceResponse> proxy =
                                        new ServiceProxyBaseREST<ServiceIssueMessage, SimpleServiceResponse>(
                                                            ServiceEndpountUri + "/crashreport");

                // Arguments are the HTTP verb, the body format, the header id name, the header
                // object and the body stream. The request goes to the endpoint with "/crashreport"
                // appended, and the stream is disposed only after the response has been returned.
                return proxy.GetServiceResponsePayloadObject("POST",
                                                             "xml",
                                                             RESTRequestHeaderId.IssueIdRequest.ToString(),
                                                             crashReportHeader,
                                                             serviceMessagePostPayload);
            }
        }

        public SimpleServiceResponse SendCrashDump(Stream crashDumpFileStream)
        {
            ArgumentHelper.CheckNotNullOrEmpty("ServiceEndpountUri", ServiceEndpountUri);
            ArgumentHelper.CheckNotNull<Guid>("IssueId", IssueId);

            // Both preconditions are checked first, so a missing endpoint or issue id raises the
            // argument error rather than NotSupportedException.
            throw new NotSupportedException();
        }

        //SendProductLog
        public SimpleServiceResponse SendProductLog(LogReportData productLogData)
        {
            ArgumentHelper.CheckNotNullOrEmpty("ServiceEndpountUri", ServiceEndpountUri);
            ArgumentHelper.CheckNotNull<Guid>("IssueId", IssueId);
            
            string requestHash;

            // Serializes the log report the same way as a crash report.
            string payload = Serialization.SerializeXMLWithContractSerializer<LogReportData>(productLogData, out requestHash);
            // Convert serialized payload to stream
            using (Stream serviceMessagePostPayload =
                    new MemoryStream(Encoding.UTF8.GetBytes(payload.ToCharArray())))
            {
                // Initialize Rest DignosticService request header
                ServiceIssueMessage productLogHeader = new ServiceIssueMessage();
                productLogHeader.IssueId = IssueId;

                // Send product log
                ServiceProxyBaseREST<ServiceIssueMessage, SimpleServiceResponse> proxy =
                                    new ServiceProxyBaseREST<ServiceIssueMessage, SimpleServiceResponse>(
                                                        ServiceEndpountUri + "/productlog");
                
                // Same request shape as the crash report, but sent to the endpoint with
                // "/productlog" appended and carrying the product log data.
                return proxy.GetServiceResponsePayloadObject("POST",
                                                             "xml",
                                                             RESTRequestHeaderId.IssueIdRequest.ToString(),
                                                             productLogHeader,
                                                             serviceMessagePostPayload);
            }    
        }
    }
}
