/*
 * Declares a transfer manager that queues uploads and downloads, returning a Guid for each
 * request, and reports progress through one event. The service proxy and authorization token come
 * from delegate properties, so the manager can obtain them when needed instead of holding fixed
 * instances.
 */
using Prinera.ClientServerShared.MediaService;
using Prinera.ClientServerShared.MediaService.MessageContracts;
using System;
using System.Collections.Generic;

namespace Prinera.ClientServerShared.ServiceClient.MediaTransferManager
{
    public delegate IMediaTransferService ProxyGetterDelegate();
    public delegate AuthorizationToken AuthorizationTokenGetterDelegate();

    public interface IMediaTransferManager
    {
        /// <summary>
        /// Progress arguments are typed with Object, so handlers must cast any payload they read.
        /// </summary>
        event EventHandler<MediaTransferProgressEvent<Object>> MediaTransferProgressChanged;

        ProxyGetterDelegate ServiceProxyGetter{get;set;}
        AuthorizationTokenGetterDelegate AuthorizationTokenGetter{get;set;}

        int OngoingTransfersCount { get;}

        bool AreTransfersStopped { get; }

        String QueueStorageLocationFolder { get; set; }

        Guid RequestMediaUpload(UploadMediaRequestMessage uploadRequest, String mediaFilePath);

        Guid RequestMediaDownload(MediaRequestMessage downloadRequest, String localMediaFilePath);

        void CancelRequest(Guid mediaId);

        void StartAllTransfers();

        void StopAllTransfers();

        List<Guid> GetQueuedMessageIdsFromAllQueues();
    }
}
