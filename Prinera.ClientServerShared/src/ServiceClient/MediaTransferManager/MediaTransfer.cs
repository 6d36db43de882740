/*
 * Declares two enums describing a media transfer: its direction and its status.
 */
using Prinera.ClientServerShared.ServiceClient.MessageQueue;
using Prinera.ClientServerShared.ServiceClient;
using Prinera.ClientServerShared.ServiceResponse;
using Prinera.ClientServerShared.MediaService.MessageContracts;
using Prinera.ClientServerShared.MediaService;
using Prinera.ClientServerShared.Utilities;
using Ionic.Zip;
using System.ServiceModel;
using Prinera.ClientServerShared.Properties;
using Prinera.ClientServerShared.MediaService.DataContracts;

namespace Prinera.ClientServerShared.ServiceClient.MediaTransferManager
{
    /// <summary>
    /// No explicit values, so Upload is 0 and the default; Download is 1.
    /// </summary>
    public enum MediaTransferOperationType
    {
        Upload,
        Download
    }

    /// <summary>
    /// Done is 0 and therefore the default status, ahead of OnGoing (1) and Error (2).
    /// </summary>
    public enum MediaTransferOperationStatus
    {
        Done,
        OnGoing,
        Error
    }

   
}
