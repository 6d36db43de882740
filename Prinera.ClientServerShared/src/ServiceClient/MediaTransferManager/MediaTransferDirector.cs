/*
 * Spreads media upload requests over a small pool of message queues, each of which delivers its
 * items on its own background thread, and merges the events of queues and items into one progress
 * event. The pool is loaded from XML files in a per-user folder while the object is built, started
 * together by StartAllTransfers, and stopped and written back to those files by StopAllTransfers.
 * Each new upload goes to the queue NextAvailableQueue picks. ServiceProxyGetter supplies the
 * service proxy for new items and for restored items that have none. Progress arrives per item
 * while an upload runs and per queue when an attempt succeeds or fails.
 */
namespace Prinera.ClientServerShared.ServiceClient.MediaTransferManager
{
    using System;
    using System.IO;
    using System.Net;
    using System.Linq;
    using System.Reflection;
    using System.Collections;
    using System.Collections.Generic;

    using Prinera.ClientServerShared.MediaService.MessageContracts;
    using Prinera.ClientServerShared.ServiceClient.MessageQueue;
    using Prinera.ClientServerShared.ServiceResponse;
    using Prinera.ClientServerShared.Utilities;

    public class MediaTransferDirector : IMediaTransferManager
    {
        #region private fields

        /// <summary>
        /// Guards the pick of a queue and _queueRoundRobinIndex, so two concurrent upload requests
        /// cannot read and advance the index at the same time; each queue locks its own list when
        /// the item is added.
        /// </summary>
        private object _queuePoolAccessLock;

        /// <summary>
        /// Upper bound on the pool. With no saved files exactly this many queues are built; with
        /// saved files the pool has one queue per file, and more files than this makes the
        /// constructor throw.
        /// </summary>
        private const int _maxQueues = 5;

        private const string _queueStorageFolderName = "MediaTransferQueueStore";
        private const string _messageQueueNamePrefix = "MediaTransferQueue";
        /// <summary>
        /// StopAllTransfers fills the placeholder with an underscore and the 1-based queue number,
        /// so the first queue is written as MediaTransferQueue_1.xml, which the load pattern
        /// (prefix plus *.xml) picks up again.
        /// </summary>
        private const string _messageQueueNamePrefixFormat = "MediaTransferQueue{0}.xml";

        /// <summary>
        /// The pool itself; its length is fixed once LoadSavedMessageQueues has run, and the loops
        /// in this class walk all of it.
        /// </summary>
        private MediaTransferOperationQueue[] _mediaTransferMessageQueues;

        /// <summary>
        /// Last queue handed out by NextAvailableQueue; finding an empty queue resets it to that
        /// queue's index.
        /// </summary>
        private int _queueRoundRobinIndex;

        /// <summary>
        /// Folder for the saved queue files, worked out once in Initialize from the assembly
        /// location.
        /// </summary>
        private string _queueStoragePath;
        #endregion

        #region events
        public event EventHandler<MediaTransferProgressEvent<object>> MediaTransferProgressChanged;
        #endregion

        /// <summary>
        /// Builds the whole pool at once, so construction touches the file system and throws if
        /// more saved queue files exist than _maxQueues.
        /// </summary>
        public MediaTransferDirector()
        {
            this.Initialize();
        }

        #region properties
        public ProxyGetterDelegate ServiceProxyGetter { get; set; }

        public AuthorizationTokenGetterDelegate AuthorizationTokenGetter { get; set; }

        /// <summary>
        /// Adds up the items still held by every queue, which counts items waiting for a retry
        /// after a failed attempt as well as those being sent.
        /// </summary>
        public int OngoingTransfersCount
        {
            get
            {
                var ongoingTransfers = 0;
                
                for (int i = 0; i < this._mediaTransferMessageQueues.Length; i++)
                {
                    ongoingTransfers += this.MediaTransferQueues[i].QueueMessageCount;
                }

                return ongoingTransfers;
            }
        }

        /// <summary>
        /// This value reflects the state of the transfer queue.  if it's false then it means there are ongoing transfers;
        /// if it's true then it means the queues are currently not delivering content
        /// </summary>
        public bool AreTransfersStopped { get; private set; }

        public string QueueStorageLocationFolder { get; set; }

        #endregion

        /// <summary>
        /// Wraps the request in an upload queue item, subscribes to its progress and adds it to the
        /// queue NextAvailableQueue picks. If that queue is running it wakes its thread at once;
        /// otherwise the item waits for StartAllTransfers. Enqueue throws
        /// QueueSizeLimitReachedException when the picked queue already holds its size limit, and
        /// the item is then queued nowhere.
        /// </summary>
        public virtual Guid RequestMediaUpload(UploadMediaRequestMessage uploadRequest, string mediaFilePath)
        {
            ArgumentHelper.CheckNotNull("uploadRequest", uploadRequest);
            ArgumentHelper.CheckNotNullOrEmpty("mediaFilePath", mediaFilePath);

            // ServiceProxyGetter must be set before this call, as it is invoked here without a
            // check; the token getter is copied even when it is null.
            var itemToQueue = new UploadMediaTransferQueueItem(this.ServiceProxyGetter(), uploadRequest, mediaFilePath);
            itemToQueue.AuthorizationTokenGetter = this.AuthorizationTokenGetter;

            // hook-up event for item progress updates
            itemToQueue.MediaTransferProgressChanged += new EventHandler<System.ComponentModel.ProgressChangedEventArgs>(UploadQueueItem_MediaTransferProgressChanged);
            
            // queue upload item
            this.MediaTransferQueues[NextAvailableQueue].Enqueue(itemToQueue);

            // The returned id is the queue item's own id, while CancelRequest matches on the media
            // id in the request details.
            return itemToQueue.QueueItemId;
        }

        public Guid RequestMediaDownload(MediaRequestMessage downloadRequest, string localMediaFilePath)
        {
            throw new NotSupportedException("Media download is not supported.");
        }

        /// <summary>
        /// Cancels and removes queued uploads whose media id matches. Each access to Messages
        /// returns a fresh copy of the list taken under the queue's lock, so removing an item does
        /// not disturb the loop. The break ends only the inner loop, so each queue cancels at most
        /// its first match.
        /// </summary>
        public void CancelRequest(Guid mediaId)
        {
            // go over all queues
            for (int iQueue = 0; iQueue < this._mediaTransferMessageQueues.Length; iQueue++)
            {
                // go over each queue messages
                for (int iQueueMessage = 0; iQueueMessage < this.MediaTransferQueues[iQueue].Messages.Length; iQueueMessage++)
                {
                    if (this.MediaTransferQueues[iQueue].Messages[iQueueMessage] is UploadMediaTransferQueueItem)
                    {
                        var uploadRequest = (UploadMediaTransferQueueItem)this.MediaTransferQueues[iQueue].Messages[iQueueMessage]; 
                        if (uploadRequest.UploadRequest.MediaDetails.MediaId == mediaId)
                        {
                            uploadRequest.CancelMessage();
                            // The cast selects the PurgeItem overload that removes by item rather
                            // than by index.
                            this.MediaTransferQueues[iQueue].PurgeItem((ClientMessageQueueItemBase<ServiceResponseMessage<MediaResponseMessage>>)uploadRequest);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts every queue's background thread. Restored items are wired up first, so their
        /// progress handler and proxy are in place before any delivery begins.
        /// </summary>
        public void StartAllTransfers()
        {
            if (!this.AreTransfersStopped)
            {
                throw new InvalidOperationException("Transfers already started");
            }

            this.PostDeserializationInitialize();

            for (int i = 0; i < this._mediaTransferMessageQueues.Length; i++)
            {
                // register event for item progress updates ( once only )
                this.MediaTransferQueues[i].OperationStatusChanged -= new EventHandler<MessageOperationStatusChangedEventArg<ClientMessageQueueItemBase<ServiceResponseMessage<MediaResponseMessage>>, ServiceResponseMessage<MediaResponseMessage>>>(ClientQueue_OperationStatusChanged);
                // Initialize already subscribed and StopAllTransfers unsubscribes, so removing the
                // handler just above keeps exactly one subscription whichever path led here.
                this.MediaTransferQueues[i].OperationStatusChanged += new EventHandler<MessageOperationStatusChangedEventArg<ClientMessageQueueItemBase<ServiceResponseMessage<MediaResponseMessage>>, ServiceResponseMessage<MediaResponseMessage>>>(ClientQueue_OperationStatusChanged);
                // Start throws if this queue's thread is still alive.
                this.MediaTransferQueues[i].Start();
            }

            // Cleared only after every queue has started; if a Start throws, the flag stays true
            // and the queues started before it keep running.
            this.AreTransfersStopped = false;
        }

        /// <summary>
        /// Stops every queue, cancelling its pending items, and writes each queue with the items it
        /// still holds to its file, so a later instance loads them again.
        /// </summary>
        public void StopAllTransfers()
        {
            // Set before the queues are touched, so the flag reads stopped even while the threads
            // are still winding down.
            this.AreTransfersStopped = true;

            for (int i = 0; i < this._mediaTransferMessageQueues.Length; i++)
            {
                // deregister event for item progress updates
                this.MediaTransferQueues[i].OperationStatusChanged -= new EventHandler<MessageOperationStatusChangedEventArg<ClientMessageQueueItemBase<ServiceResponseMessage<MediaResponseMessage>>, ServiceResponseMessage<MediaResponseMessage>>>(ClientQueue_OperationStatusChanged);

                try
                {
                    // Stop(true) cancels every queued item, then waits up to ten seconds for the
                    // thread to end; any exception is swallowed so the queue is still saved below.
                    this.MediaTransferQueues[i].Stop(true);
                }
                catch(Exception)
                { 
                }

                // serialize the queue and all it's pending queue items
                this.MediaTransferQueues[i].Save<MediaTransferOperationQueue>(Path.Combine(this._queueStoragePath, 
                                                                                           string.Format(_messageQueueNamePrefixFormat, "_" + (i + 1))));
            }
        }

         
        /// <summary>
        /// Chooses the queue for the next upload: the lowest-numbered empty queue if there is one,
        /// otherwise a rotating index. With five busy queues and the index at 2, successive calls
        /// return 2, 3, 0, 0, 1, 2. At index 4 the call returns 0 and resets the index to 0, and
        /// index 0 is then returned once more before advancing.
        /// </summary>
        protected int NextAvailableQueue
        {            
            get
            {
                lock (this._queuePoolAccessLock)
                {
                    // find an empty queue... take first come first serve
                    for (int i = 0; i < this._mediaTransferMessageQueues.Length; i++)
                    {
                        // The first empty queue by index wins, and the index remembers it for the
                        // rotation below.
                        if (this._mediaTransferMessageQueues[i].QueueMessageCount == 0)
                        {
                            this._queueRoundRobinIndex = i;
                            return this._queueRoundRobinIndex;
                        }
                    }

                    // if we get to this point then all queues have items.  that begs the question whether to put
                    // this one to the tail of the shortest queue or to do some round robin queue.  for now i was thinking 
                    // we first checked if we were at the end of the cycle and if so reset to 0; else we extremeley hokey-ly
                    // increment the index prior to returning and let the queuing routine to its thing.
                    if (this._queueRoundRobinIndex + 1 == this._mediaTransferMessageQueues.Length)
                    {
                        this._queueRoundRobinIndex = 0;
                        return 0;
                    }
                    else
                    {
                        int queueNumberToReturn = this._queueRoundRobinIndex;
                        this._queueRoundRobinIndex++;
                        return queueNumberToReturn;
                    }
                }
            } 
        }

        /// <summary>
        /// All the queues in play.
        /// </summary>
        protected MediaTransferOperationQueue[] MediaTransferQueues
        {
            get
            {
                return this._mediaTransferMessageQueues;
            }
        }

        /// <summary>
        /// Order matters: the folder has to exist before saved files are read, and
        /// LoadSavedMessageQueues sizes the array that the loop below fills and subscribes to. It
        /// also raises the process-wide default connection limit, which affects every ServicePoint
        /// created afterwards, not just this class.
        /// </summary>
        private void Initialize()
        {                        
            // set concurrent connections limit ( this will determine how many send operation happen concurrently - not sure it affects receiving as well ).
            ServicePointManager.DefaultConnectionLimit = 10;

            this._queuePoolAccessLock = new object();

            // Transfers start out stopped, which is what lets the first StartAllTransfers call
            // through.
            this.AreTransfersStopped = true;

            // set-up queue serialization hosting folder
            this._queueStoragePath = this.GetQueueStoragePath();

            if (!Directory.Exists(this._queueStoragePath))
            {
                Directory.CreateDirectory(this._queueStoragePath);
            }

            // loads any saved message queues
            this.LoadSavedMessageQueues();

            // check if we need to initialize any queues otherwise check if we need to post-deserialization initialize the saved queues
            for (int i = 0; i < this._mediaTransferMessageQueues.Length; i++)
            {
                // initialize new queue
                if (this._mediaTransferMessageQueues[i] == null ||
                    this._mediaTransferMessageQueues[i].Messages == null) // this part of the condition makes sure that we aren't trying to save an empty file
                {
                    // A missing queue, or one restored with no message list, is replaced by an
                    // empty queue named MediaTransferQueue plus its 1-based number, e.g.
                    // MediaTransferQueue3 for index 2.
                    this._mediaTransferMessageQueues[i] = new MediaTransferOperationQueue(_messageQueueNamePrefix + (i + 1));
                }

                // register event for item progress updates
                this._mediaTransferMessageQueues[i].OperationStatusChanged += new EventHandler<MessageOperationStatusChangedEventArg<ClientMessageQueueItemBase<ServiceResponseMessage<MediaResponseMessage>>, ServiceResponseMessage<MediaResponseMessage>>>(ClientQueue_OperationStatusChanged);
            }
        }

        /// <summary>
        /// Builds LocalApplicationData, then the parent folder's name, then the assembly folder's
        /// name, then MediaTransferQueueStore, from where the executing assembly sits. For an
        /// assembly in a bin\Debug folder the names would be bin and Debug, so a parent named bin
        /// is replaced by fixed company and application names.
        /// </summary>
        private string GetQueueStoragePath()
        {
            var asmlocationDir = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            string appName = asmlocationDir.Name;
            string companyName = asmlocationDir.Parent.Name; 

            // teams get this treatment so here we want to make sure 
            // that if we're debugging inside a team solution then we
            // cover for the company name AND application name
            if (companyName == @"bin")
            {
                companyName = @"Prinera_Inc";
                appName = "Prinera";
            }

            return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), companyName, appName), _queueStorageFolderName);
        }

        // this needs to be called after a queue has been serialized and we're starting the queue (i.e. transfers)
        // back up.
        private void PostDeserializationInitialize()
        {
            // Prepares queued upload items for delivery. Each gets the progress handler, a proxy
            // from ServiceProxyGetter if it has none, and the current token getter if one is set,
            // which replaces any it had.
            for (int i = 0; i < this._mediaTransferMessageQueues.Length; i++)
            {
                // re-enqueing any saved message queues
                if (this._mediaTransferMessageQueues[i].Messages != null)
                {
                    foreach (var queueItem in this._mediaTransferMessageQueues[i].Messages)
                    {
                        if (queueItem is UploadMediaTransferQueueItem)
                        {
                            var uploadQueueItem = (UploadMediaTransferQueueItem)queueItem;
                            // register event for item progress updates
                            uploadQueueItem.MediaTransferProgressChanged += UploadQueueItem_MediaTransferProgressChanged;

                            if (uploadQueueItem.MediaTransferServiceProxy == null)
                            {
                                uploadQueueItem.MediaTransferServiceProxy = this.ServiceProxyGetter();
                            }

                            if (this.AuthorizationTokenGetter != null)
                            {
                                uploadQueueItem.AuthorizationTokenGetter = this.AuthorizationTokenGetter;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads every saved queue file into the pool. Files are taken in the order
        /// Directory.GetFiles lists them and named by their position in that list, not by their
        /// file name. A file that deserializes to null leaves its slot for Initialize to fill.
        /// </summary>
        private void LoadSavedMessageQueues()
        {
            this._mediaTransferMessageQueues = new MediaTransferOperationQueue[_maxQueues];

            // The pattern matches any file whose name starts with the prefix, not only the ones
            // StopAllTransfers writes.
            string[] savedMediaTransferQueues = Directory.GetFiles(this._queueStoragePath, _messageQueueNamePrefix + "*.xml");

            if (savedMediaTransferQueues != null && savedMediaTransferQueues.Length != 0)
            {
                if (savedMediaTransferQueues.Length > _maxQueues)
                {
                    throw new InvalidOperationException("Can't handle more queues than we have storage for.");
                }

                // The pool shrinks to the number of files found: two saved files give a pool of
                // two queues for this instance, and the next save writes only those two.
                this._mediaTransferMessageQueues = new MediaTransferOperationQueue[savedMediaTransferQueues.Length];

                for (int i = 0; i < savedMediaTransferQueues.Length; i++)
                {
                    this._mediaTransferMessageQueues[i] = Prinera.ClientServerShared.Utilities.Serialization.DeSerializeXMLWithContractSerializer<MediaTransferOperationQueue>(File.ReadAllText(savedMediaTransferQueues[i]));

                    if (this._mediaTransferMessageQueues[i] != null)
                    {
                        this._mediaTransferMessageQueues[i].Name = _messageQueueNamePrefix + (i + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the ids of items in every queue that still have delivery attempts left; each
        /// item's GetMessageId decides which id is reported.
        /// </summary>
        public List<Guid> GetQueuedMessageIdsFromAllQueues()
        {
            var allQueuedByIds = new List<Guid>();
            foreach (var queue in this._mediaTransferMessageQueues)
            { 
                var queuedMessagesByIds  = from x in queue.Messages
                                            where x.CurrentDeliveryAttempts < x.MaxDeliveryAttempts
                                            select x.GetMessageId();
                allQueuedByIds.AddRange(queuedMessagesByIds);
            }
            return allQueuedByIds;
        }

        #region Event handlers
        /// <summary>
        /// Turns a queue's per-attempt status into a progress event at 0 percent: Done with the
        /// response when the attempt raised no exception, Error carrying the exception otherwise.
        /// It runs on the thread that delivered the item, normally that queue's background thread.
        /// </summary>
        private void ClientQueue_OperationStatusChanged(object sender, MessageOperationStatusChangedEventArg<ClientMessageQueueItemBase<ServiceResponseMessage<MediaResponseMessage>>, ServiceResponseMessage<MediaResponseMessage>> eventArg)
        {
            MediaTransferProgressEvent<object> progressEventArg;

            if (eventArg.OperationException == null)
            {
                progressEventArg = new MediaTransferProgressEvent<object>(0, eventArg.OperationResponse) 
                { 
                    ErrorException = eventArg.OperationException,
                    ExecutingOperation = eventArg.ExecutingOperation,
                    OperationStatus = MediaTransferOperationStatus.Done
                };
            }
            else
            {
                progressEventArg = new MediaTransferProgressEvent<object>(0, eventArg.OperationException) 
                { 
                    ExecutingOperation = eventArg.ExecutingOperation,
                    OperationStatus = MediaTransferOperationStatus.Error
                };
            }

            if (eventArg.ExecutingOperation is UploadMediaTransferQueueItem)
            {
                var uploadExecutingOperation = (UploadMediaTransferQueueItem)eventArg.ExecutingOperation;

                progressEventArg.MediaId = uploadExecutingOperation.UploadRequest.MediaDetails.MediaId;
                progressEventArg.RecordingSessionId = uploadExecutingOperation.UploadRequest.MediaDetails.RecordingSessionId;

                // deregister event for item progress updates if this upload operation finished ( when done or error )
                if (progressEventArg.OperationStatus == MediaTransferOperationStatus.Done ||
                    progressEventArg.OperationStatus == MediaTransferOperationStatus.Error)
                {
                    // The status here is always Done or Error, so the progress handler is removed
                    // on every call, including a failed attempt whose item the queue has put back
                    // for a retry. Removing via a new delegate works because delegates compare by
                    // target and method.
                    uploadExecutingOperation.MediaTransferProgressChanged -= new EventHandler<System.ComponentModel.ProgressChangedEventArgs>(UploadQueueItem_MediaTransferProgressChanged);
                }
            }

            this.OnMediaTransferProgressChanged(progressEventArg);
        }

        /// <summary>
        /// Relays an upload item's progress as an OnGoing event. UserState must be a boxed long
        /// holding the bytes sent, or the cast below throws. The media flavor is passed as
        /// ExecutingOperation, unlike the status handler, which passes the item itself.
        /// </summary>
        private void UploadQueueItem_MediaTransferProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs eventArg)
        {
            UploadMediaTransferQueueItem queueItem;

            if (sender is UploadMediaTransferQueueItem)
                queueItem = (UploadMediaTransferQueueItem)sender;
            else
                throw new InvalidOperationException("Queue item must be " + typeof(UploadMediaTransferQueueItem).Name);

            var progressEventArg = new MediaTransferProgressEvent<object>(eventArg.ProgressPercentage, null)
            {
                OperationStatus = MediaTransferOperationStatus.OnGoing,
                MediaId = queueItem.UploadRequest.MediaDetails.MediaId,
                RecordingSessionId = queueItem.UploadRequest.MediaDetails.RecordingSessionId,
                MediaTransferBytesSent = (long)eventArg.UserState,
                ExecutingOperation = queueItem.UploadRequest.MediaFlavor
            };

            this.OnMediaTransferProgressChanged(progressEventArg);
        }
        #endregion

        #region Event helpers
        /// <summary>
        /// Raises MediaTransferProgressChanged on the caller's thread; with no subscribers the
        /// event is dropped.
        /// </summary>
        protected void OnMediaTransferProgressChanged(MediaTransferProgressEvent<object> eventArg)
        {
            if (this.MediaTransferProgressChanged != null)
            {
                this.MediaTransferProgressChanged(this, eventArg);
            }
        }
        #endregion

    }
}
