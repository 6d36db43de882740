/*
 * Defines a progress-event argument type and a serializable queue item that uploads one media file
 * through an IMediaTransferService. ProcessMessage first checks the cancel flag, then
 * InitializeRequest fetches a fresh authorization token, opens the file as a
 * FileStreamWithProgress and routes the stream's progress callbacks to
 * MediaTransferProgressChanged before UploadMedia is called. Failures come back through the out
 * exception, not as thrown exceptions, and the stream is closed in every case. CancelMessage can
 * run from another thread: it sets the cancel flag and asks the concrete proxy to abort. Only
 * UploadRequest and MediaFilePath are data members, so the proxy and token getter must be set
 * again after deserialization.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using Prinera.ClientServerShared.ClientDiagnosticService.MessageContract;
using Prinera.ClientServerShared.MediaService;
using Prinera.ClientServerShared.MediaService.MessageContracts;
using Prinera.ClientServerShared.ServiceResponse;
using Prinera.ClientServerShared.Utilities;
using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.ServiceClient.MessageQueue;
using Prinera.ClientServerShared.ServiceClient;
using Prinera.ClientServerShared.ProductService.DataContracts;
using Prinera.ClientServerShared.ServiceClient.Proxy;

namespace Prinera.ClientServerShared.ServiceClient.MediaTransferManager
{
    //--------------------------------------------------------------------//
    // MediaTransferProgressEvent
    //--------------------------------------------------------------------//
    public class MediaTransferProgressEvent<TCompletionArg> : ProgressChangedEventArgs
    {
        /// <summary>
        /// The user state is cast to TCompletionArg, so a user state of any other type throws
        /// InvalidCastException, and a null user state throws when TCompletionArg is a value type.
        /// </summary>
        public MediaTransferProgressEvent(int progressPct, object userState) : base(progressPct, userState) 
        {
            CompletionReturnValue = (TCompletionArg)userState;
        }

        public Guid MediaId
        {
            get;
            set;
        }

        public Guid RecordingSessionId
        {
            get;
            set;
        }

        public MediaTransferOperationStatus OperationStatus
        {
            get;
            set;
        }

        public Exception ErrorException
        {
            get;
            set;
        }

        public TCompletionArg CompletionReturnValue
        {
            get;
            set;
        }

        public object ExecutingOperation
        {
            get;
            set;
        }

        public long MediaTransferBytesSent
        {
            get;
            set;
        }        
    }

    //--------------------------------------------------------------------//
    // UploadMediaTransferQueueItem
    //--------------------------------------------------------------------//
    [DataContract(Namespace = "http://www.prinera.com/services/namespace/UploadMediaTransferQueueItem")]
    public class UploadMediaTransferQueueItem : ClientMessageQueueItemBase<ServiceResponseMessage<MediaResponseMessage>>
    {
        /// <summary>
        /// UploadMediaTransferQueueItem c-tor
        /// </summary>
        public UploadMediaTransferQueueItem()
        {
        }

        /// <summary>
        /// UploadMediaTransferQueueItem c-tor
        /// </summary>
        public UploadMediaTransferQueueItem(
            IMediaTransferService mediaTransferService,
            UploadMediaRequestMessage uploadRequest,
            string mediaFilePath
        )
        {
            // Verify parameters
            ArgumentHelper.CheckNotNull<IMediaTransferService>("mediaTransferService", mediaTransferService);
            // The file path is not checked here; a bad path only fails when ProcessMessage opens
            // the file, and it is then reported through the out exception.
            ArgumentHelper.CheckNotNull<UploadMediaRequestMessage>("uploadRequest", uploadRequest);

            MediaTransferServiceProxy = mediaTransferService;
            UploadRequest = uploadRequest;
            MediaFilePath = mediaFilePath;

            // Resets the cancel flag so that a new item starts uncancelled; OnDeserialization does
            // the same for a restored item.
            Initialize();
        }

        public override void OnDeserialization(object sender)
        {
            Initialize();
        }

        public override Guid GetMessageId()
        {
            // The media id is used as the queue message id, so UploadRequest and its MediaDetails
            // must be non-null before the item is queued.
            return UploadRequest.MediaDetails.MediaId;
        }


        public override ServiceResponseMessage<MediaResponseMessage> ProcessMessage(out Exception exception)
        {
            exception = null;
            ServiceResponseMessage<MediaResponseMessage> returnPayload = null;
            try
            {
                // A cancel that arrives before the upload starts returns error code -2 without
                // opening the file. The nested initializer sets Code on the ReturnError object
                // that already exists, so it relies on the response constructor having created it.
                if (IsCancelProcessMessageRequested)
                {
                    return new ServiceResponseMessage<MediaResponseMessage>
                    {
                        ReturnError =
                        {
                            Code = -2
                        }
                    };
                }

                // Initialize to execute transfer operation 
                InitializeRequest();

                // Execute operation
                returnPayload = MediaTransferServiceProxy.UploadMedia(UploadRequest);

                // Zero means success. Code -55 becomes an OverflowException and any other non-zero
                // code becomes a CommunicationException carrying the server details. The payload
                // is returned together with the exception.
                if (returnPayload.ReturnError.Code != 0)
                {
                    if (returnPayload.ReturnError.Code == -55)
                    {
                        exception = new OverflowException(returnPayload.ReturnError.Details);
                    }
                    else
                    {
                        // Reconstitute any server side exception that needs to be communicated back to the caller
                        exception = new CommunicationException(returnPayload.ReturnError.Details);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including a missing token getter, a file open error or a null
                // payload, ends up here, and returnPayload stays null in those cases.
                exception = e;
            }
            finally
            {
                // Closes the stream opened by InitializeRequest on every path, so the file handle
                // is released even when the upload fails or is cancelled.
                if (UploadRequest != null && UploadRequest.MediaStream != null)
                {
                    UploadRequest.MediaStream.Close();
                }
            }

            return returnPayload;
        }

        public override void CancelMessage()
        {
            try
            {
                IsCancelProcessMessageRequested = true;
                // Only the two concrete proxy types expose CancelOperation; for any other
                // implementation only the flag is set. Errors are swallowed so that cancelling
                // never throws.
                if (MediaTransferServiceProxy as MediaTransferServiceProxy != null)
                {
                    (MediaTransferServiceProxy as MediaTransferServiceProxy).CancelOperation();
                }
                else if (MediaTransferServiceProxy as MediaTransferServiceProxyREST != null)
                {
                    (MediaTransferServiceProxy as MediaTransferServiceProxyREST).CancelOperation();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Invoked without a null check on every processing attempt, so it must be assigned before
        /// ProcessMessage. It is not a data member, so it must be assigned again after
        /// deserialization.
        /// </summary>
        public AuthorizationTokenGetterDelegate AuthorizationTokenGetter
        {
            get;
            set;
        }

        /// <summary>
        /// Excluded from serialization; a deserialized item has no proxy until one is assigned
        /// again.
        /// </summary>
        [IgnoreDataMember]
        public IMediaTransferService MediaTransferServiceProxy
        {
            get;
            set;
        }

        [DataMember]
        public UploadMediaRequestMessage UploadRequest
        {
            get;
            set;
        }

        [DataMember]
        public string MediaFilePath
        {
            get;
            set;
        }

        /// <summary>
        /// MediaTransferProgressChanged - Transfer events handler
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<ProgressChangedEventArgs> MediaTransferProgressChanged;

        private void Initialize()
        {
            IsCancelProcessMessageRequested = false;
        }

        private void InitializeRequest()
        {
            // The token is fetched just before each upload attempt instead of being stored when
            // the item is created.
            UploadRequest.AuthorizationToken = AuthorizationTokenGetter();

            // Initialize stream with IO with progress for transfer notifications
            UploadRequest.MediaStream = new FileStreamWithProgress(MediaFilePath, FileMode.Open);

            // Register for IO notification of media transferred
            WireIOFileProgressEvent(UploadRequest.MediaStream);
        }

        /// <summary>
        /// WireIOFileProgressEvent - wire up event notification
        /// </summary>
        /// <param name="stream"></param>
        private void WireIOFileProgressEvent(Stream stream)
        {
            // Only a FileStreamWithProgress reports progress; for any other stream type no
            // progress events are raised.
            var fileStream = stream as FileStreamWithProgress;
            if (fileStream != null)
            {
                // The handler is attached only when the stream has none yet, which avoids a
                // duplicate subscription that would double every notification.
                if (fileStream.FileIOProgress == null)
                {
                    fileStream.FileIOProgress += MediaStream_OnFileIOProgress;
                }
            }
        }

        /// <summary>
        /// MediaStream_OnFileIOProgress - handler for progress events of media data stream
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArg"></param>
        private void MediaStream_OnFileIOProgress(object sender, FileStreamWithProgressEventArgs eventArg)
        {
            // Update the media specific request with media transfer status
            // Convert to demarshalable type
            var mediaTransferProgressEvent = new ProgressChangedEventArgs(eventArg.ProgressPct, eventArg.BytesProcessed);

            // Progress is reported as a plain ProgressChangedEventArgs with the byte count as
            // UserState; for example 40 percent after 4096 bytes gives ProgressPercentage 40 and
            // UserState 4096.
            OnMediaTransferProgressChanged(mediaTransferProgressEvent);
        }

        /// <summary>
        /// OnMediaTransferProgressChanged
        /// </summary>
        /// <param name="eventArg"></param>
        protected void OnMediaTransferProgressChanged(ProgressChangedEventArgs eventArg)
        {
            // Send to caller notification event
            if (MediaTransferProgressChanged != null)
            {
                // Handlers run synchronously inside the stream's progress callback, with this
                // queue item as the sender.
                MediaTransferProgressChanged.Invoke(this, eventArg);
            }
        }
   }
}
