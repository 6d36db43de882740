/*
 * Implements the media transfer service over REST. Each call builds a fresh ServiceProxyBaseREST
 * for one endpoint path under ServiceEndpountUri, sends the request with an HTTP verb, and maps
 * the reply into the message types the service interface returns. While a call runs, its proxy is
 * held in CurrentProxy so that CancelOperation, possibly called from another thread, can reach it.
 * Every call clears CurrentProxy in a finally block, so after it returns or throws there is
 * nothing to cancel. Two calls running at once on one instance share that single slot, and
 * CancelOperation reaches only the one stored last.
 */
using System;
using System.IO;
using Prinera.ClientServerShared.MediaService;
using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.MediaService.MessageContracts;
using Prinera.ClientServerShared.ServiceResponse;
using Prinera.ClientServerShared.Utilities;
using static Prinera.ClientServerShared.Utilities.REST;

namespace Prinera.ClientServerShared.ServiceClient.Proxy
{
    /// <summary>
    /// This proxy object does the same thing as MediaTransferServiceProxy, but uses the REST service interface, not the WCF service that is wrapped by MediaTransferServiceProxy
    /// </summary>
    public class MediaTransferServiceProxyREST : IMediaTransferService, IPingableService, IRESTfulServiceProxy
    {
        /// <summary>
        /// Guards _proxyBase; CancelOperation also holds it while cancelling, so the stored proxy
        /// cannot be swapped out during the cancel.
        /// </summary>
        private readonly object _proxyLock;
        /// <summary>
        /// Proxy of the request now in flight, or null when none is running; it is read and written
        /// only through CurrentProxy.
        /// </summary>
        private IRESTfulServiceProxy _proxyBase;

        public MediaTransferServiceProxyREST()
        {
            _proxyLock = new object();
        }

        /// <summary>
        /// The URI is stored as given, and each method appends its own path such as "/media" or
        /// "/ping" to it, so a trailing slash here would give a doubled slash in every request URI.
        /// </summary>
        public MediaTransferServiceProxyREST(string serviceEndpountUri)
            : this()
        {
            ServiceEndpountUri = serviceEndpountUri;
        }

        public string ServiceEndpountUri { get; set; }

        /// <summary>
        /// Cancels the request in flight if there is one and does nothing otherwise; C# locks are
        /// reentrant, so reading CurrentProxy while already holding _proxyLock does not deadlock.
        /// </summary>
        public void CancelOperation()
        {
            lock (_proxyLock)
            {
                if(CurrentProxy != null)
                {
                    CurrentProxy.CancelOperation();
                }
            }
        }

        #region IMediaTransferService Members

         /// <summary>
        /// Sends a test message to the service to check network ability to talk to the service endpoint.
        /// </summary>
        public SimpleServiceResponse Ping(string pingContext)
        {
            try
            {
                SimpleServiceResponse serviceResponse;
                // Sends a GET with no body; pingContext is appended to the query string as given,
                // without encoding.
                CurrentProxy = new ServiceProxyBaseREST<Type, SimpleServiceResponse>(ServiceEndpountUri + "/ping?pingContext=" + pingContext);
                serviceResponse =
                    ((ServiceProxyBaseREST<Type, SimpleServiceResponse>) CurrentProxy).
                        GetServiceResponsePayloadObject("GET", null, "xml");
                return serviceResponse;
            }
            finally
            {
                CurrentProxy = null;
            }
        }

        public ServiceResponseMessage<MediaResponseMessage> UploadMedia(UploadMediaRequestMessage newMediaDetails)
        {
            ArgumentHelper.CheckNotNull("newMediaDetails", newMediaDetails);
            try
            {
                var proxy = new ServiceProxyBaseREST<UploadMediaRequestMessage, MediaResponse>(ServiceEndpountUri + "/media");
                CurrentProxy = proxy;
                // The stream is detached and the message's MediaStream set to null, so the message
                // and the raw stream reach GetServiceResponse as separate arguments. The caller's
                // message stays changed, with MediaStream null after the call. A null stream is
                // not checked here.
                Stream mediaStream = newMediaDetails.MediaStream;
                newMediaDetails.MediaStream = null;
                ServiceResponse<MediaResponse> serviceResponse = proxy.GetServiceResponse("PUT", "plain",
                                                          RESTRequestHeaderId.MediaUploadRequest.ToString(),
                                                          newMediaDetails, mediaStream);
                // The error is always copied, but the payload fields only when Error.Code is 0; on
                // any other code ResponsePayloadObject is left unset. For example, Code 0 gives a
                // message carrying MediaId and MediaAccessUri, while Code 5 gives one with only
                // ReturnError.
                var responseMessage = new ServiceResponseMessage<MediaResponseMessage>() { ReturnError = serviceResponse.Error};
                if (serviceResponse.Error.Code == 0)
                {
                    responseMessage.ResponsePayloadObject = new MediaResponseMessage();
                    responseMessage.ResponsePayloadObject.MediaAccessUri = serviceResponse.ResponsePayloadObject.MediaAccessUri;
                    responseMessage.ResponsePayloadObject.MediaId = serviceResponse.ResponsePayloadObject.MediaId;
                }
                return responseMessage;
            }
            finally
            {
                CurrentProxy = null;
            }
        }

        /// <summary>
        /// The REST interface offers no download, so callers always get NotSupportedException;
        /// MediaTransferServiceProxy forwards this call instead.
        /// </summary>
        public MediaTransferResponseMessage DownloadMedia(MediaRequestMessage mediaRequest)
        {
            throw new NotSupportedException();
        }

        public ServiceResponse<MediaStorageStatus> GetStorageStatus(AuthorizedRequest authorizedRequest)
        {
            ArgumentHelper.CheckNotNull("newMediaDetails", authorizedRequest);
            
            try
            {
                string dataArray;
                // The request is serialized to XML text first, and that text, not the object, is
                // handed to the proxy with POST; the dataArray output goes no further.
                string xmlRequest = Serialization.SerializeXMLWithContractSerializer<AuthorizedRequest>(authorizedRequest, out dataArray);

                var proxy = new ServiceProxyBaseREST<AuthorizedRequest, MediaStorageStatus>(ServiceEndpountUri + "/mediastatus");
                CurrentProxy = proxy;
                // The ServiceResponse is returned just as the proxy built it, without the
                // error-code check that the upload methods make.
                var storageStatus = proxy.GetServiceResponse("POST", xmlRequest, "xml");
                return storageStatus;
                }
                finally
                {
                CurrentProxy = null;
                }
        }

        /// <summary>
        /// Gets the Html Embed code for the media specified in <see cref="MediaRequestMessage.MediaId"/>
        /// </summary>
        public MediaEmbedHtmlResponseMessage GetHtmlEmbedCode(MediaRequestMessage authorizedMediaRequest)
        {
            ArgumentHelper.CheckNotNull("authorizedMediaRequest", authorizedMediaRequest);

            try
            {
                // The endpoint takes a MediaMetadataRequest, so only MediaId and
                // AuthorizationToken are copied over from the incoming message.
                var mediaMetadataRequest = new MediaMetadataRequest()
                {
                    MediaId = authorizedMediaRequest.MediaId,
                    AuthorizationToken = authorizedMediaRequest.AuthorizationToken
                };
                var proxy = new ServiceProxyBaseREST<MediaMetadataRequest, MediaEmbedHtmlResponse>(ServiceEndpountUri + "/htmlembedcode");
                CurrentProxy = proxy;
                // Sends the request object under the MediaMetadataRequest header id, with an empty
                // MemoryStream as the body. The payload is read directly, with no error check, and
                // its two fields are copied into the reply message.
                var mediaHtmlResponse = proxy.GetServiceResponsePayloadObject("GET", "xml", RESTRequestHeaderId.MediaMetadataRequest.ToString(), mediaMetadataRequest, new MemoryStream());

                var response = new MediaEmbedHtmlResponseMessage()
                {
                    MediaHTMLEmbedCode = mediaHtmlResponse.MediaHtmlEmbedCode,
                    MediaId = mediaHtmlResponse.MediaId
                };

                return response;
            }
            finally
            {
                CurrentProxy = null;
            }
        }

        public ChannelListResponseMessage GetChannelList(AuthorizedRequestMessage authorizedRequest)
        {
            ArgumentHelper.CheckNotNull("authorizedRequest", authorizedRequest);
            try
            {
                var proxy = new ServiceProxyBaseREST<AuthorizedRequestMessage, ChannelListResponse>(ServiceEndpountUri + "/channellist");
                CurrentProxy = proxy;
                var channelListResponse = proxy.GetServiceResponsePayloadObject("GET", "plain",
                                                                                RESTRequestHeaderId.
                                                                                    AuthorizedRequestMessage.ToString(),
                                                                                authorizedRequest, new MemoryStream());
                var responseMessage = new ChannelListResponseMessage();

                // Success means either no ReturnError at all or one with Code 0; on any other code
                // the message is returned with ChannelArray and UserId unset.
                if (channelListResponse.ReturnError == null ||
                    (channelListResponse.ReturnError != null && channelListResponse.ReturnError.Code == 0))
                {
                    // The array is sized from the reply, and i tracks the slot for each channel,
                    // so a reply with 3 channels fills slots 0, 1 and 2 in order; each field is
                    // copied across one by one.
                    responseMessage.ChannelArray = new ChannelDetailsMessage[channelListResponse.ChannelArray.Length];
                    responseMessage.UserId = channelListResponse.UserId;
                    int i = 0;
                    foreach (ChannelDetailsREST channel in channelListResponse.ChannelArray)
                    {
                        responseMessage.ChannelArray[i] = new ChannelDetailsMessage()
                                                          {
                                                              Name = channel.Name,
                                                              Description = channel.Description,
                                                              Id = channel.Id,
                                                              IsDisabled = channel.IsDisabled,
                                                              IsPrivate = channel.IsPrivate
                                                          };
                        ++i;
                    }
                }

                return responseMessage;
            }
            finally
            {
                CurrentProxy = null;
            }
        }

        public SimpleServiceResponse AddMediaToChannel(MediaToChannelRequest mediaToChannelRequest)
        {
            ArgumentHelper.CheckNotNull("mediaToChannelRequest", mediaToChannelRequest);
            ArgumentHelper.CheckNotNull("mediaToChannelRequest.AuthorizationToken", mediaToChannelRequest.AuthorizationToken);
            // MediaId is checked here as well, which the other proxy's version does not do.
            ArgumentHelper.CheckNotNull("mediaToChannelRequest.MediaId", mediaToChannelRequest.MediaId);

            try
            {
                string dataArray;
                // As in GetStorageStatus, the request goes as serialized XML text with POST;
                // RemoveMediaFromChannel uses the same path with DELETE.
                string xmlRequest = Serialization.SerializeXMLWithContractSerializer<MediaToChannelRequest>(mediaToChannelRequest, out dataArray);

                var proxy = new ServiceProxyBaseREST<MediaToChannelRequest, SimpleServiceResponse>(ServiceEndpountUri + "/mediatochannel");
                CurrentProxy = proxy;
                var res = proxy.GetServiceResponsePayloadObject("POST", xmlRequest, "xml");
                return res;
            }
            finally
            {
                CurrentProxy = null;
            }
        }

        public SimpleServiceResponse RemoveMediaFromChannel(MediaToChannelRequest mediaToChannelRequest)
        {
            ArgumentHelper.CheckNotNull("mediaToChannelRequest", mediaToChannelRequest);
            ArgumentHelper.CheckNotNull("mediaToChannelRequest.AuthorizationToken", mediaToChannelRequest.AuthorizationToken);
            ArgumentHelper.CheckNotNull("mediaToChannelRequest.MediaId", mediaToChannelRequest.MediaId);

            try
            {
                var proxy = new ServiceProxyBaseREST<MediaToChannelRequest, SimpleServiceResponse>(ServiceEndpountUri + "/mediatochannel");
                CurrentProxy = proxy;
                // Removal sends the request object under a header id with an empty MemoryStream,
                // rather than as serialized XML text the way adding does.
                var res = proxy.GetServiceResponsePayloadObject("DELETE", "xml", RESTRequestHeaderId.MediaToChannelRequest.ToString(), mediaToChannelRequest, new MemoryStream());
                return res;
            }
            finally
            {
                CurrentProxy = null;
            }
        }

        public ServiceResponseMessage<RecordingSessionResponseMessage> UploadMediaComplete(RecordingSessionRequestMessage recordingSessionRequestMessage)
        {
            ArgumentHelper.CheckNotNull("recordingSessionRequestMessage", recordingSessionRequestMessage);
            try
            {
                var proxy =
                    new ServiceProxyBaseREST<RecordingSessionRequestMessage, RecordingSessionResponse>(ServiceEndpountUri + "/mediauploadcomplete");
                CurrentProxy = proxy;
                var requestHeaderId = RESTRequestHeaderId.RecordingSessionUploadCompleteRequest.ToString();
                // Uses GET, with the request under the RecordingSessionUploadCompleteRequest
                // header id and an empty body stream.
                ServiceResponse<RecordingSessionResponse> serviceResponse = proxy.GetServiceResponse("GET", "plain", requestHeaderId, recordingSessionRequestMessage, new MemoryStream());
                
                var returnMessage = new ServiceResponseMessage<RecordingSessionResponseMessage>(){ReturnError = serviceResponse.Error};
                // Uses the same mapping as UploadMedia: the error is always copied, and the
                // session URI and id only when Error.Code is 0.
                if (serviceResponse.Error.Code == 0)
                {
                    returnMessage.ResponsePayloadObject = new RecordingSessionResponseMessage();
                    returnMessage.ResponsePayloadObject.RecordingSessionAccessUri =
                        serviceResponse.ResponsePayloadObject.RecordingSessionAccessUri;
                    returnMessage.ResponsePayloadObject.RecordingSessionId =
                        serviceResponse.ResponsePayloadObject.RecordingSessionId;
                }
                return returnMessage;
            }
            finally
            {
                CurrentProxy = null;
            }
        }
        #endregion

        /// <summary>
        /// Every get and set takes _proxyLock, so a cancel on another thread sees the latest stored
        /// proxy or null.
        /// </summary>
        private IRESTfulServiceProxy CurrentProxy
        {
            get
            {
                lock(_proxyLock)
                {
                    return _proxyBase;
                }
            }
            set
            {
                lock(_proxyLock)
                {
                    _proxyBase = value;
                }
            }
        }
    }
}
