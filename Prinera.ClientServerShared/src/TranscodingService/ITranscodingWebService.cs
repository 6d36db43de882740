/*
 * Declares the transcoding web service contract, extending IPingableService, plus its error and
 * output format enums. Requesting, restarting and cancelling share the TranscodingRequest input
 * and a ServiceResponse of TranscodingResponse, status is fetched by media id and language
 * strings, and the delete and forced clean-up calls return string-to-string dictionaries.
 * PartialUploadMedia accepts a raw Stream.
 */
using Prinera.ClientServerShared.ServiceClient;
using Prinera.ClientServerShared.ServiceResponse;
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Prinera.ClientServerShared.TranscodingService
{
    [ServiceContract(Namespace = "http://www.prinera.example/services/namespace/ITranscodingWebService")]
    public interface ITranscodingWebService : IPingableService
    {
        [OperationContract]
        ServiceResponse<TranscodingResponse> RequestTranscodingOperation(TranscodingRequest transcodingRequest);

        [OperationContract]
        TranscodingResultModel GetTranscodingstatus(String mediaId, String lang);

        [OperationContract]
        ServiceResponse<TranscodingResponse> RestartTranscodingService(TranscodingRequest transcodingRequest);

        [OperationContract]
        ServiceResponse<TranscodingResponse> CancelTranscodingService(TranscodingRequest transcodingRequest);

        [OperationContract]
        Dictionary<String, String> DeleteFiles(TranscodingRequest transcodingRequest);

        [OperationContract]
        Dictionary<string, string> ForceCleanUpFiles(string mediaId);

        [OperationContract]
        ServiceResponse<TranscodingResponse> UpdateTranscodingMessage(TranscodingResultModel transcodingResult);

        [OperationContract]
        ServiceResponse<TranscodingResponse> PartialUploadMedia(Stream stream);
    }

    

    /// <summary>
    /// Ok is 0 and both failure codes are negative, so a value below zero marks an error.
    /// </summary>
    public enum TranscodingErrors
    {
        Ok = 0,          
        GenerealError = -1, 
        InvalidInput = -2
    }

    /// <summary>
    /// Implicit numbering gives MP4 0 through THREE_GPP 5, so reordering members alters the
    /// numbers.
    /// </summary>
    public enum TranscodingFormat
    {
        MP4,
        WMV,
        AVI,
        MOV,
        THREE_GP,
        THREE_GPP
    }
}
