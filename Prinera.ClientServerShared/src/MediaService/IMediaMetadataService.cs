using System.Collections.Generic;
using System.ServiceModel;
using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.ServiceResponse;

namespace Prinera.ClientServerShared.MediaService
{
	[ServiceContract(Namespace = "http://www.prinera.com/services/namespace/IMediaMetadataService")]
	public interface IMediaMetadataService: IPingableService
	{
		[OperationContract]
        SimpleServiceResponse AddMediaMetadata(MediaMetadata metadata);

		/// <summary>
		/// An overload with no arguments; the other overload is exposed under a separate operation
		/// name.
		/// </summary>
		[OperationContract]
        ServiceResponse<MediaMetadata> GetMediaMetadata();

		/// <summary>
		/// The operation is renamed because two operations in one WCF contract cannot share a name.
		/// </summary>
		[OperationContract(Name = "GetMediaMetadataSOAP")]
        ServiceResponse<MediaMetadata> GetMediaMetadata(MediaMetadataRequest mediaMetadataRequest);
     
        /// <summary>
        /// Returns every media item visible to the token's owner.
        /// </summary>
        [OperationContract]
        ServiceResponse<List<MediaMetadata>> GetAllMediaMetadata(AuthorizedRequest mediaRequest);

        /// <summary>
        /// this call returns the public media in a channel with media metadata details
        /// </summary>
        [OperationContract]
        ServiceResponse<List<ChannelDetailsREST>> GetAllChannelMediaMetadata(AuthorizedRequest channelMediaRequest);

        /// <summary>
        /// Edit the media metadata of a given media in the Media Metadata Repository.
        /// </summary>
        /// <param name="editMediaRequest"></param>
        [OperationContract]
        SimpleServiceResponse EditMediaMetadata(EditMediaRequest editMediaRequest);

        /// <summary>
        /// Delete the media metadata of a given media identifier.
        /// </summary>
        /// <param name="mediaMetadataRequest"></param>
		[OperationContract]
		SimpleServiceResponse DeleteMediaMetadata(MediaMetadataRequest mediaMetadataRequest);

        /// <summary>
        /// Returns an XML file with our recorder templates for client to use
        /// </summary>
        [OperationContract]
        ServiceResponse<string> ListVideoTemplates(AuthorizedRequest templatesRequest);
	}
}
