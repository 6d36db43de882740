/*
 * Client-side wrapper for the media metadata service. Each method passes its argument unchanged to
 * the Proxy member supplied by ServiceProxyBase and returns that call's result as is. It adds no
 * argument checks and no conversion. The endpoint address is fixed at construction and handed to
 * the base class.
 */
using System.Collections.Generic;
using Prinera.ClientServerShared.MediaService;
using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.ServiceResponse;

namespace Prinera.ClientServerShared.ServiceClient.Proxy
{
    public class MediaMetadataServiceProxy : ServiceProxyBase<IMediaMetadataService>, IMediaMetadataService, IPingableService
    {
        /// <summary>
        /// Passes an empty address to the base class; what an empty address leads to is decided in
        /// ServiceProxyBase.
        /// </summary>
        public MediaMetadataServiceProxy()
            :base(string.Empty)
        {
        }

        /// <summary>
        /// The address is passed straight to the base class and is not kept by this class.
        /// </summary>
        public MediaMetadataServiceProxy(string serviceAddressUri)
            : base(serviceAddressUri)
        {
        }

        #region IMediaMetadataService Members

        /// <summary>
        /// Sends a test message to the service to check network ability to talk to the service endpoint.
        /// </summary>
        public SimpleServiceResponse Ping(string pingContext)
        {
            return Proxy.Ping(pingContext);
        }

        public SimpleServiceResponse AddMediaMetadata(MediaMetadata metadata)
        {
            // Null metadata is not checked here, so the caller gets whatever the remote call does
            // with it.
            return Proxy.AddMediaMetadata(metadata);
        }

        public ServiceResponse<MediaMetadata> GetMediaMetadata()
        {
            return Proxy.GetMediaMetadata();
        }

        /// <summary>
        /// Overload of the parameterless GetMediaMetadata; the request object is forwarded
        /// unchanged.
        /// </summary>
        public ServiceResponse<MediaMetadata> GetMediaMetadata(MediaMetadataRequest mediaMetadataRequest)
        {
            return Proxy.GetMediaMetadata(mediaMetadataRequest);
        }

        public ServiceResponse<List<MediaMetadata>> GetAllMediaMetadata(AuthorizedRequest mediaRequest)
        {
            return Proxy.GetAllMediaMetadata(mediaRequest);
        }

        public ServiceResponse<List<ChannelDetailsREST>> GetAllChannelMediaMetadata(AuthorizedRequest channelMediaRequest)
        {
            return Proxy.GetAllChannelMediaMetadata(channelMediaRequest);
        }

        public SimpleServiceResponse EditMediaMetadata(EditMediaRequest editMediaRequest)
        {
            return Proxy.EditMediaMetadata(editMediaRequest);
        }

        public SimpleServiceResponse DeleteMediaMetadata(MediaMetadataRequest mediaMetadataRequest)
        {
            return Proxy.DeleteMediaMetadata(mediaMetadataRequest);
        }

        #region IMediaMetadataService Members

        public ServiceResponse<string> ListVideoTemplates(AuthorizedRequest templatesRequest)
        {
            return Proxy.ListVideoTemplates(templatesRequest);
        }

        #endregion

        #endregion
    }
}
