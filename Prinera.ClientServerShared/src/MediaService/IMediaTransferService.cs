/*
 * Declares the media transfer contract, extending IPingableService. Upload, download, embed code,
 * channel list and upload-complete take request types whose names end in Message, while storage
 * status and the channel add and remove calls take AuthorizedRequest or MediaToChannelRequest. The
 * responses likewise mix ServiceResponse, ServiceResponseMessage, SimpleServiceResponse and
 * dedicated response types.
 */
using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.MediaService.MessageContracts;
using Prinera.ClientServerShared.ServiceResponse;
using System.ServiceModel;

namespace Prinera.ClientServerShared.MediaService
{
    /// <summary>
    /// Its namespace differs from the RESTful contract's, so the two contracts stay distinct on the
    /// wire even where operation names match.
    /// </summary>
    [ServiceContract(Namespace = "http://www.prinera.example/services/namespace/IMediaTransferService")]
    public interface IMediaTransferService: IPingableService
    {
        [OperationContract]
        ServiceResponseMessage<MediaResponseMessage> UploadMedia(UploadMediaRequestMessage newMediaDetails);

        [OperationContract]
        MediaTransferResponseMessage DownloadMedia(MediaRequestMessage mediaRequest);

        [OperationContract]
        ServiceResponse<MediaStorageStatus> GetStorageStatus(AuthorizedRequest authorizedMediaRequest);

        [OperationContract]
        MediaEmbedHtmlResponseMessage GetHtmlEmbedCode(MediaRequestMessage authorizedMediaRequest);

        [OperationContract]
        ChannelListResponseMessage GetChannelList(AuthorizedRequestMessage authorizedRequest);

        [OperationContract]
        SimpleServiceResponse AddMediaToChannel(MediaToChannelRequest mediaToChannelRequest);

        [OperationContract]
        SimpleServiceResponse RemoveMediaFromChannel(MediaToChannelRequest mediaToChannelRequest);

        [OperationContract]
        ServiceResponseMessage<RecordingSessionResponseMessage> UploadMediaComplete(RecordingSessionRequestMessage recordingSessionRequestMessage);
    }
}
