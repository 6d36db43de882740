/*
 * Wraps the media transfer service for clients. Each method checks its required arguments with
 * ArgumentHelper.CheckNotNull and then forwards the same object to the Proxy member from
 * ServiceProxyBase, returning that result unchanged. The checks always run before anything is
 * forwarded. CancelTransfer calls the base class's CancelOperation to stop a transfer in progress.
 */
using Prinera.ClientServerShared.MediaService;
using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.MediaService.MessageContracts;
using Prinera.ClientServerShared.ServiceResponse;
using Prinera.ClientServerShared.Utilities;

namespace Prinera.ClientServerShared.ServiceClient.Proxy
{
    public class MediaTransferServiceProxy : ServiceProxyBase<IMediaTransferService>, IMediaTransferService, IPingableService
    {
        /// <summary>
        /// Passes an empty address to the base class, as the metadata proxy does.
        /// </summary>
        public MediaTransferServiceProxy()
            : base(string.Empty)
        {
        }

        public MediaTransferServiceProxy(string serviceAddressUri)
            : base(serviceAddressUri)
        {
        }

        #region IMediaTransferService Members

        /// <summary>
        /// Sends a test message to the service to check network ability to talk to the service endpoint.
        /// </summary>
        public SimpleServiceResponse Ping(string pingContext)
        {
            return Proxy.Ping(pingContext);
        }

        /// <summary>
        /// Upload needs both the message and its MediaStream, so both are checked before the
        /// message is forwarded; the stream is checked under the name "MediaStream".
        /// </summary>
        public ServiceResponseMessage<MediaResponseMessage> UploadMedia(UploadMediaRequestMessage newMediaDetails)
        {
            ArgumentHelper.CheckNotNull("newMediaDetails", newMediaDetails);
            ArgumentHelper.CheckNotNull("MediaStream", newMediaDetails.MediaStream);
            return Proxy.UploadMedia(newMediaDetails);
        }

        /// <summary>
        /// Only the request itself is checked, under the name given as the first argument; its
        /// fields are forwarded unchecked.
        /// </summary>
        public MediaTransferResponseMessage DownloadMedia(MediaRequestMessage authorizedMetadataRequest)
        {
            ArgumentHelper.CheckNotNull("mediaMetadataRequest", authorizedMetadataRequest);
            return Proxy.DownloadMedia(authorizedMetadataRequest);
        }

        /// <summary>
        /// Used to Get the amount of storage used by using services on behalf of a user account
        /// </summary>
        /// <param name="authorizedRequest">Must contain a valid user's authorization token.</param>
        /// <returns>This resposne contains the amount of storage used by the subscription account <see cref="AuthorizedRequest.AuthorizationToken"/></returns>
        public ServiceResponse<MediaStorageStatus> GetStorageStatus(AuthorizedRequest authorizedRequest)
        {
            ArgumentHelper.CheckNotNull("mediaMetadataRequest", authorizedRequest);
            return Proxy.GetStorageStatus(authorizedRequest);
        }

        /// <summary>
        /// Checks the request before forwarding; the embed code comes back in the service's own
        /// response message type.
        /// </summary>
        public MediaEmbedHtmlResponseMessage GetHtmlEmbedCode(MediaRequestMessage authorizedMediaRequest)
        {
            ArgumentHelper.CheckNotNull("mediaRequest", authorizedMediaRequest);
            return Proxy.GetHtmlEmbedCode(authorizedMediaRequest);
        }

        public ChannelListResponseMessage GetChannelList(AuthorizedRequestMessage authorizedRequest)
        {
            ArgumentHelper.CheckNotNull("authorizedRequest", authorizedRequest);
            return Proxy.GetChannelList(authorizedRequest);
        }

        /// <summary>
        /// Checks both the request and its AuthorizationToken; MediaId is not checked here, whereas
        /// the REST proxy's version checks it.
        /// </summary>
        public SimpleServiceResponse AddMediaToChannel(MediaToChannelRequest mediaToChannelRequest)
        {
            ArgumentHelper.CheckNotNull("mediaToChannelRequestMessage", mediaToChannelRequest);
            ArgumentHelper.CheckNotNull("mediaToChannelRequestMessage.AuthorizationToken", mediaToChannelRequest.AuthorizationToken);
            return Proxy.AddMediaToChannel(mediaToChannelRequest);
        }

        /// <summary>
        /// Uses the same checks as AddMediaToChannel: the request and its AuthorizationToken.
        /// </summary>
        public SimpleServiceResponse RemoveMediaFromChannel(MediaToChannelRequest mediaToChannelRequest)
        {
            ArgumentHelper.CheckNotNull("mediaToChannelRequestMessage", mediaToChannelRequest);
            ArgumentHelper.CheckNotNull("mediaToChannelRequestMessage.AuthorizationToken", mediaToChannelRequest.AuthorizationToken);
            return Proxy.RemoveMediaFromChannel(mediaToChannelRequest);
        }

        /// <summary>
        /// Finishes an upload through a recording session request; only the request object is
        /// checked.
        /// </summary>
        public ServiceResponseMessage<RecordingSessionResponseMessage> UploadMediaComplete(RecordingSessionRequestMessage recordingSessionRequestMessage)
        {
            ArgumentHelper.CheckNotNull("newMediaDetails", recordingSessionRequestMessage);
            return Proxy.UploadMediaComplete(recordingSessionRequestMessage);
        }

        /// <summary>
        /// Cancels the current upload or download
        /// </summary>
        public void CancelTransfer()
        {
            // CancelOperation comes from ServiceProxyBase; this method only calls it.
            CancelOperation();
        }

        #endregion
    }
}
