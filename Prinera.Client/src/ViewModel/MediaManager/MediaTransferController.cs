/*
 * Forwards media upload, upload completion, download, storage status, embed code, channel and ping
 * calls to one MediaTransferServiceProxy. The proxy is obtained once, when the object is
 * constructed. Each request goes to the proxy unchanged, and its response comes back unchanged.
 * Exceptions from the proxy reach the caller, except in CancelMediaTransfer, which catches and
 * drops them.
 */
using System;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.ClientServerShared;
using Prinera.ClientServerShared.MediaService;
using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.MediaService.MessageContracts;
using Prinera.ClientServerShared.ServiceClient.Proxy;
using Prinera.Client.Utilities;
using Prinera.ClientServerShared.ServiceResponse;

namespace Prinera.Client.ViewModel.MediaManager
{
    // Media controller transfer operation
    internal class MediaTransferController : IMediaTransferOperations, IMediaTransferService, IPingableService
    {
        /// <summary>
        /// Assigned only by Initialize during construction, and every method below dereferences it,
        /// so none of them can run before the constructor finishes.
        /// </summary>
        private MediaTransferServiceProxy _mediaTransferServiceProxy;
        
        public MediaTransferController()
        {
            Initialize();
        }

        // Pings the service
        // Returns what was pinged back 
        public SimpleServiceResponse Ping(string pingContext)
        {
            // Unlike CancelMediaTransfer, this and the other forwarding methods do not catch
            // anything, so proxy or communication exceptions go straight to the caller.
            return _mediaTransferServiceProxy.Ping(pingContext);
        }

        // Uploads media to the server
        public ServiceResponseMessage<MediaResponseMessage> UploadMedia(UploadMediaRequestMessage newMediaDetails)
        {
            return _mediaTransferServiceProxy.UploadMedia(newMediaDetails);
        }

        // Completes a new media transfer
        public ServiceResponseMessage<RecordingSessionResponseMessage> UploadMediaComplete(RecordingSessionRequestMessage recordingSessionRequestMessage)
        {
            return _mediaTransferServiceProxy.UploadMediaComplete(recordingSessionRequestMessage);
        }

        // Gets the Media Storage and Upload Statistics for the authorized user
        public ServiceResponse<MediaStorageStatus> GetStorageStatus(AuthorizedRequest authorizedRequest)
        {
            return _mediaTransferServiceProxy.GetStorageStatus(authorizedRequest);
        }

        // Gets html embed code
        public MediaEmbedHtmlResponseMessage GetHtmlEmbedCode(MediaRequestMessage authorizedRequest)
        {
            return _mediaTransferServiceProxy.GetHtmlEmbedCode(authorizedRequest);
        }

        // Gets channel list
        public ChannelListResponseMessage GetChannelList(AuthorizedRequestMessage authorizedRequest)
        {
            return _mediaTransferServiceProxy.GetChannelList(authorizedRequest);
        }

        // Add video to a channel
        public SimpleServiceResponse AddMediaToChannel(MediaToChannelRequest mediaToChannelRequest)
        {
            return _mediaTransferServiceProxy.AddMediaToChannel(mediaToChannelRequest);
        }

        // Remove video from a channel
        public SimpleServiceResponse RemoveMediaFromChannel(MediaToChannelRequest mediaToChannelRequest)
        {
            return _mediaTransferServiceProxy.RemoveMediaFromChannel(mediaToChannelRequest);
        }

        // Downloads media
        public MediaTransferResponseMessage DownloadMedia(MediaRequestMessage mediaMetadataRequest)
        {
            return _mediaTransferServiceProxy.DownloadMedia(mediaMetadataRequest);
        }

        /// <summary>
        /// Every exception from CancelTransfer is caught and dropped, so a cancel with nothing in
        /// progress, or on a failed connection, returns normally. The caller cannot tell whether
        /// the cancel took effect.
        /// </summary>
        public void CancelMediaTransfer()
        {
            try
            {
                _mediaTransferServiceProxy.CancelTransfer();
            }
            catch (Exception)
            {
            }
        }

        private void Initialize()
        {
            // The helper's result is cast to the concrete proxy type. If the helper returns any
            // other implementation, the constructor throws InvalidCastException.
            _mediaTransferServiceProxy = (MediaTransferServiceProxy)WebServiceProxyHelper.GetMediaTransferServiceProxy();
        }
    }
}
