/*
 * Defines a WCF contract served over HTTP: a GET ping carrying a query-string context, a POST
 * exchanging an access request for a token, and a POST submitting tracking data.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using Prinera.ClientServerShared.TrackingService.DataContracts;
using Prinera.ClientServerShared.ServiceResponse;

namespace Prinera.ClientServerShared.TrackingService
{
    [ServiceContract]
    public interface ITrackingService
    {
        /// <summary>
        /// The UriTemplate binds the pingContext query value to the parameter of the same name.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest, UriTemplate = "ping?pingContext={pingContext}")]
        SimpleServiceResponse Ping(string pingContext);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "authorize")]
        AccessTokenResponse Authorize(AccessRequest request);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "track")]
        SimpleServiceResponse Track(TrackingRequest request);
    }
}
