/*
 * Declares a WCF service contract for media transfer whose operations return response wrappers or
 * a raw Stream. Apart from Ping, GetStorageStatus and AddMediaToChannel, every operation takes
 * either nothing or a single Stream, so callers pass no typed request details to those methods.
 */
using System.IO;
using Prinera.ClientServerShared.ServiceResponse;
using Prinera.ClientServerShared.MediaService.DataContracts;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;

namespace Prinera.ClientServerShared.MediaService
{
    [ServiceContract(Namespace = "http://www.prinera.example/services/namespace/IMediaTransferRestfulService")]
    public interface IMediaTransferRestfulService
    {
        [OperationContract]
        SimpleServiceResponse Ping(string pingContext);

        /// <summary>
        /// In WCF streaming, a Stream parameter must be the operation's sole body parameter, so
        /// adding another argument here would break streamed transfer.
        /// </summary>
        [OperationContract]
        ServiceResponse<MediaResponse> UploadMedia(Stream stream);

        [OperationContract]
        Stream DownloadMedia();

        [OperationContract]
        ServiceResponse<MediaStorageStatus> GetStorageStatus(AuthorizedRequest authorizedRequest);

        [OperationContract]
        ServiceResponse<MediaEmbedHtmlResponse> GetHtmlEmbedCode();

        [OperationContract]
        ChannelListResponse GetChannelList();

        [OperationContract]
        SimpleServiceResponse AddMediaToChannel(MediaToChannelRequest mediaToChannelRequest);

        [OperationContract]
        SimpleServiceResponse RemoveMediaFromChannel();

        [OperationContract]
        ServiceResponse<RecordingSessionResponse> UploadMediaComplete();
    }
}
