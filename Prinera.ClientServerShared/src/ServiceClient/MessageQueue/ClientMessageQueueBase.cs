namespace Prinera.ClientServerShared.ServiceClient.MessageQueue
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Runtime.Serialization;

    using Prinera.ClientServerShared.Properties;
    using Prinera.ClientServerShared.Utilities;
    
    /// <summary>
    /// Queue of items delivered to the server one at a time from the head. Access to the item list
    /// is serialized through queueAccessSynch, and start/stop is serialized through
    /// dequeuerThreadAccessSynch.
    /// </summary>
    [DataContract(Namespace = "http://www.prinera.com/services/namespace/ClientMessageQueueBase")]
    public class ClientMessageQueueBase<TMessageQueueItemResponse> : IClientMessageQueue<ClientMessageQueueItemBase<TMessageQueueItemResponse>, TMessageQueueItemResponse>, IDeserializationCallback
    {
        #region Constant
        private const int dequeuerThreadExitTimeoutSec = 10;
        #endregion

        #region private declarations
        // The actual queue which holds all messages until they get delivered to the server.
        private List<ClientMessageQueueItemBase<TMessageQueueItemResponse>> messageQueue;

        // signals to the queue to exit all processing
        private bool stopRequested = false;

        // tells whether this class has gone thru initialization or not.  usually only relevant after object is deserialized
        // since that path doesn't call object constructors
        private bool initialized = false; 

        // locking primitive to make sure we only serialize queue access
        [NonSerialized]
        private object queueAccessSynch;

        // synchronize access to the dequeuer thread... this will allow us to start, stop and join in a mutually exclusive 
        // fashion and prevent multiple threads from setting our unmanaged signaling primitives
        private object dequeuerThreadAccessSynch;

        // background task the will proactively deliver messages in the queue
        [NonSerialized]
        private Thread dequeuerThread;

        // used to signal the dequeuer thread.  by setting this event you will wake up the dequeuer thread,
        // if it's currently sitting idle.  the dequeuer thread is created when Start gets called.
        [NonSerialized]
        private AutoResetEvent cycleTimeoutSignaler;

        // we cannot allow the queue to grow unbounded so need to set a limit to the number of messages it can hold.
        // memory required to hold a massive queue as well as the time to send a massive number of messages make an 
        // unlimited queue a big threat.
        private int queueSizeLimit;
        #endregion

        #region Events

        // signals queue messages status updates (message sent, message sending failed...)
        public event EventHandler<MessageOperationStatusChangedEventArg<ClientMessageQueueItemBase<TMessageQueueItemResponse>, TMessageQueueItemResponse>> OperationStatusChanged;

        // raised when a queue item fails to be delivered to the server after the maximal number of delivery attempts
        [field: NonSerialized]
        public event EventHandler<ItemMaxDeliveryAttemptsReachedEventArgs> ItemMaxDeliveryAttemptsReachedEvent; 
        #endregion

        #region C'tor
        /// <summary>
        /// Initialize runs before Name is assigned. It sets the size limit and the interval from
        /// Settings, so any later assignment overrides those defaults.
        /// </summary>
        protected ClientMessageQueueBase(string name)
        {
            this.Initialize(false);

            this.Name = name;
        }

        /// <summary>
        /// These assignments come after the chained constructor has already run Initialize. That
        /// order lets the arguments replace the Settings defaults.
        /// </summary>
        protected ClientMessageQueueBase(int queueSizeLimit, int dequeueingInvervalMillisec)
            :this("ClientMessageQueueBase")
        {            
            this.queueSizeLimit = queueSizeLimit;
            this.DequeueingInvervalMillisec = dequeueingInvervalMillisec;
        } 
        #endregion
        
        #region Properties

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Returns 0 rather than throwing when the list has not been created yet.
        /// </summary>
        public int QueueMessageCount
        {
            get
            {
                // get access to the queue
                lock (this.queueAccessSynch)
                {
                    if (this.messageQueue == null)
                    {
                        return 0;
                    }

                    return this.messageQueue.Count;
                }
            }
        }

        /// <summary>
        /// The setter only allows the limit to grow. Any value below the current limit throws, and
        /// setting the same value is accepted.
        /// </summary>
        [DataMember]
        public int QueueSizeLimit
        {
            get
            {
                return this.queueSizeLimit;
            }

            // During deserialization this setter runs before OnDeserialization. A restored limit
            // smaller than the one already held therefore throws here.
            set
            {
                if (value < this.queueSizeLimit)
                {
                    throw new InvalidOperationException("Shrinking the message queue is not allowed.");
                }

                this.queueSizeLimit = value;
            }
        }

        /// <summary>
        /// This property is how pending items are persisted. The getter returns a copy, so callers
        /// never iterate the live list while the dequeuer changes it.
        /// </summary>
        [DataMember]
        public ClientMessageQueueItemBase<TMessageQueueItemResponse>[] Messages
        {
            get
            {
                lock (this.queueAccessSynch)
                {
                    if (this.messageQueue == null)
                    {
                        // Null means the list was never created. Callers such as the director
                        // treat a null result as "no saved items".
                        return null;
                    }

                    return this.messageQueue.ToArray();
                }
            }

            // The serializer calls this setter when a queue is restored from disk. Null or empty
            // input leaves the queue untouched.
            private set
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }

                // Deserialization skips constructors, so the list and the locks have to be built
                // here before the items can be added.
                this.Initialize(true);

                foreach (ClientMessageQueueItemBase<TMessageQueueItemResponse> clientMessageBase in value)
                {
                    // Restored items are added directly, since the saved limit is read after them.
                    this.messageQueue.Add(clientMessageBase);
                }
            }
        }

        /// <summary>
        /// The queue counts as started only while its dequeuer thread is alive. A thread that has
        /// exited on its own reads as stopped.
        /// </summary>
        public bool IsStarted
        {
            get
            {
                return this.dequeuerThread != null && this.dequeuerThread.IsAlive;
            }
        } 

        public int DequeueingInvervalMillisec
        {
            get;
            set;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Throws if the queue is already running. Every call builds a fresh signaler and thread,
        /// so a queue can be started again after Stop.
        /// </summary>
        public void Start()
        {

            // synchronize access to the dequeuer thread... we don't want several threads making simultaneous calls to start the 
            // queue
            lock (this.dequeuerThreadAccessSynch)
            {
                if (this.IsStarted)
                {
                    throw new InvalidOperationException("Message queue has already started");
                }

                // prepare signal primitive... note that we're setting the initial state to non-signaled ( 
                // the false argument is passed to c'tor ).  This will cause the thread to sleep until either
                // someone explicitly signals it or until the time has run out.
                // This timeout-based waiting is what throttles the message queue's sending volume 
                this.cycleTimeoutSignaler = new AutoResetEvent(false);

                // create the thread and start it
                this.dequeuerThread = new Thread(new ThreadStart(DequeuerThreadProc));
                // Making the thread a background thread means a running dequeuer does not keep the
                // process alive at exit.
                this.dequeuerThread.IsBackground = true;
                this.dequeuerThread.Name = this.Name;

                // The flag is cleared before the thread starts. A stop requested earlier would
                // otherwise make the new thread exit at once.
                this.stopRequested = false;
                this.dequeuerThread.Start();
            }
        }        

        /// <summary>
        /// This call is a no-op when the queue is not running. The join is bounded, and exceptions
        /// raised while stopping are swallowed. The thread reference is always cleared, even if the
        /// join timed out.
        /// </summary>
        public void Stop(bool cancelPendingRequests)
        {
            // synchronize access to the dequeuer thread... we don't o making simultaneous calls to stop the thread
            // when we do that we get into various problems
            lock (this.dequeuerThreadAccessSynch)
            {
                if (!this.IsStarted)
                {
                    return;
                }

                try
                {
                    // request cancellation if necessary.
                    if (cancelPendingRequests)
                    {
                        this.CancelAllPendingSendRequests();
                    }

                    // signal to dequeuer thread that we're stopping
                    this.stopRequested = true;

                    // setting this signal makes sure that we wake up the dequeuer if it's sitting back to sleep
                    this.cycleTimeoutSignaler.Set();

                    // wait for thread exit... note the timeout parameter -
                    // there is a potential deadlock scenario where the dequeuer thread will sit on the lock below and the queueAccessSynch
                    // will deny any message request to enqueue messages... therefore we must make sure that our join is not waiting forever
                    this.dequeuerThread.Join(dequeuerThreadExitTimeoutSec * 1000);
                }
                catch(Exception)
                {}
                finally
                {
                    this.dequeuerThread = null;
                }
            }
        }

        /// <summary>
        /// The limit is checked under the lock. A full queue throws and does not drop the item.
        /// Passing shouldWakeupDequeuer false stops a re-enqueue from re-triggering the delivery
        /// loop straight away.
        /// </summary>
        public void Enqueue(ClientMessageQueueItemBase<TMessageQueueItemResponse> message, bool shouldWakeupDequeuer = true)
        {            
            // get access to the queue
            lock (this.queueAccessSynch)
            {
                // make sure queue is not bursting at it's seems
                if (this.messageQueue.Count < this.queueSizeLimit)
                {
                    // put message in queue
                    this.messageQueue.Add(message);

                    // send signal to deliver messages.  we only ssignal when the queue is up in running
                    if (this.IsStarted && shouldWakeupDequeuer)
                    {
                        this.cycleTimeoutSignaler.Set();
                    }
                }
                else
                {
                    throw new QueueSizeLimitReachedException<TMessageQueueItemResponse>(message);
                }
            }
        }

        /// <summary>
        /// Throws on an empty queue. The caller can check QueueMessageCount first, but that check
        /// and the Peek can race.
        /// </summary>
        public ClientMessageQueueItemBase<TMessageQueueItemResponse> Peek()
        {
            // get access to the queue
            lock (this.queueAccessSynch)
            {
                // make sure the queue is not empty
                if (this.messageQueue.Count == 0)
                {
                    throw new InvalidOperationException("Queue is empty, can't peek.");
                }

                // return, but don't remove, the oldest item in the queue
                return this.messageQueue[0];
            }
        }

        public void PurgeItem(int index)
        {
            lock (this.queueAccessSynch)
            {
                // The valid range is 0 to Count-1. An empty queue rejects every index.
                if (index < 0 || index > (this.messageQueue.Count - 1))
                {
                    throw new IndexOutOfRangeException("Index was out of range.");
                }

                this.messageQueue.RemoveAt(index);
            }
        }

        public void PurgeItem(ClientMessageQueueItemBase<TMessageQueueItemResponse> item)
        {
            lock (this.queueAccessSynch)
            {
                this.messageQueue.Remove(item);
            }
        }

        public void Clear()
        {
            lock (this.queueAccessSynch)
            {
                this.messageQueue.Clear();
            }
        }

        /// <summary>
        /// The file path is not used. Delivery runs on the caller's thread while the queue lock is
        /// held, and ignoreExceptions true means no item is dropped for reaching its attempt limit.
        /// </summary>
        public void Flush(string filePath)
        {
            // get access to the queue
            lock (this.queueAccessSynch)
            {
                // send remaining messages
                DeliverMessages(true);
            }
        }

        public void Save<TConcreteType>(string filePath)
        {
            lock (this.queueAccessSynch)
            {
                this.SaveInternal<TConcreteType>(filePath);
            }
        }
        #endregion

        #region perform object initialization ( or re-initialization ) after object was deseiralized
        void IDeserializationCallback.OnDeserialization(object sender)
        {
            this.Initialize(true);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Works through the queue from its head until it is empty or, outside a flush, a stop is requested. The
        /// first failure ends the whole cycle, and the remaining items wait for the next wake-up.
        /// </summary>
        private void DeliverMessages(bool ignoreExceptions)
        {
            while (this.QueueMessageCount > 0 && (ignoreExceptions || !this.IsStopRequested))
            {
                // get the oldest item off the queue
                ClientMessageQueueItemBase<TMessageQueueItemResponse> itemPeek;
                lock (this.queueAccessSynch)
                {
                    itemPeek = this.messageQueue.FirstOrDefault();
                }

                if (itemPeek == null)
                {
                    break;
                }

                // make this local for usage in catch-blocks
                var operationStatusNotifier = new MessageOperationStatusChangedEventArg<ClientMessageQueueItemBase<TMessageQueueItemResponse>, TMessageQueueItemResponse>
                {
                    ExecutingOperation = itemPeek
                };

                try
                {
                    // ask it to deliver the message to the server
                    Exception processResultException;
                    // Any exception the item reports comes back through the out parameter. It is
                    // not thrown by ProcessMessage.
                    var operationResponse = itemPeek.ProcessMessage(out processResultException);
                    operationStatusNotifier.OperationResponse = operationResponse;

                    // A cancelled item stays at the head of the queue and no status event is
                    // raised for it.
                    if (itemPeek.IsCancelProcessMessageRequested)
                    {
                        break;
                    }

                    // On failure the attempt count goes up and the item is moved to the tail. The
                    // exception is then rethrown into the catch, which decides whether the retry
                    // budget is used up.
                    if (processResultException != null)
                    {
                        // increment number of current delivery attempts
                        itemPeek.CurrentDeliveryAttempts++;
                        operationStatusNotifier.OperationException = processResultException;

                        // set last attempted delivery time
                        itemPeek.LastDeliveryAttemptTimeUtc = DateTime.UtcNow;

                        // get access to the queue
                        lock (this.queueAccessSynch)
                        {
                            // dequeue the failed message
                            var failedItem = this.messageQueue.Remove(itemPeek) ? itemPeek : null;

                            // re-enqueue the item so that it is at the back of the line in case there are other items waiting        
                            if (failedItem != null)
                            {
                                this.Enqueue(failedItem, false);
                            }
                        }

                        // fire event if at least one listener has signed up
                        this.OnOperationStatusChanged(operationStatusNotifier);

                        // hand the failure over to the catch-block, which ends this delivery cycle
                        throw processResultException;
                    }                                        

                    // if we got here then processing of the queue item succeeded and no exception were originated at the server. we can remove the 
                    // queue item since that was the point of the exercise
                    this.PurgeItem(itemPeek);

                    // fire event if at least one listener has signed up
                    this.OnOperationStatusChanged(operationStatusNotifier);
                }
                catch (Exception exception)
                {
                    // check if maximal number of retries available got reached
                    if (!ignoreExceptions && (itemPeek.CurrentDeliveryAttempts >= itemPeek.MaxDeliveryAttempts))
                    {
                        // remove the failed queue item this will make sure we don't exceed our MaxRetry
                        this.PurgeItem(itemPeek);

                        // The item has already been purged, so handlers receive an item that is no
                        // longer queued. The exception passed along is the last delivery failure.
                        var eventArgs = new ItemMaxDeliveryAttemptsReachedEventArgs(itemPeek, exception);
                        // notify that we did not succeed in delivering messages to server
                        this.OnItemMaxDeliveryAttemptsReached(eventArgs);
                    }

                    // exit this iteration
                    break;
                }
            }
        }

        /// <summary>
        /// Delivery cycles alternate with waits. A wait ends when the interval elapses or when
        /// Enqueue or Stop sets the signaler. The stop flag is checked both before and after each
        /// cycle.
        /// </summary>
        protected virtual void DequeuerThreadProc()
        {
            while (!this.IsStopRequested)
            {
                // send whatever is in the queue
                this.DeliverMessages(false);

                // let other stuff run for a little bit; we sleep until the interval runs out or until someone
                // signals us to wake up
                if (!this.IsStopRequested)
                {
                    // WaitOne with this interval is what throttles sending. For example, 5000 ms
                    // gives at most one retry cycle every 5 seconds while nothing new is enqueued.
                    this.cycleTimeoutSignaler.WaitOne(this.DequeueingInvervalMillisec, false);
                }
            }
        }

        protected virtual void OnOperationStatusChanged(MessageOperationStatusChangedEventArg<ClientMessageQueueItemBase<TMessageQueueItemResponse>, TMessageQueueItemResponse> eventArg)
        {
            if (this.OperationStatusChanged != null)
            {
                this.OperationStatusChanged(this, eventArg);
            }
        }

        /// <summary>
        /// Handler exceptions are swallowed here, so a faulty subscriber cannot kill the dequeuer
        /// thread.
        /// </summary>
        protected virtual void OnItemMaxDeliveryAttemptsReached(ItemMaxDeliveryAttemptsReachedEventArgs e)
        {
            try
            {
                if (ItemMaxDeliveryAttemptsReachedEvent != null)
                {
                    this.ItemMaxDeliveryAttemptsReachedEvent(this, e);
                }
            }
            catch (Exception ex)
            { }
        }

        protected virtual void SaveInternal<TConcreteType>(string filePath)
        {
            string _;
            File.WriteAllText(filePath, Prinera.ClientServerShared.Utilities.Serialization.SerializeXMLWithContractSerializer<TConcreteType>(this, out _));
        }

        protected bool IsStopRequested
        {
            get
            {
                return this.stopRequested;
            }
        }
        #endregion

        #region queue initialization methods
        /// <summary>
        /// This method runs once per instance. The list capacity is taken from the current limit
        /// before the limit is reset from Settings, so it reflects the old value, which is 0 during
        /// construction.
        /// </summary>
        private void Initialize(bool deserializing)
        {
            // this method should only be called once
            if (this.initialized)
            {
                return;
            }

            this.initialized = true;

            this.messageQueue = new List<ClientMessageQueueItemBase<TMessageQueueItemResponse>>(this.queueSizeLimit);

            // Outside deserialization this overwrites any limit set earlier; the interval is always
            // overwritten. The int constructor assigns its values only after this method has run.
            if (!deserializing)
            {
                this.queueSizeLimit = Settings.Default.MessageQueueDefaultSizeLimit;
            }
            this.DequeueingInvervalMillisec = Settings.Default.MessageQueueDequeueingInvervalMillisec;
            this.queueAccessSynch = new object();
            this.dequeuerThreadAccessSynch = new object();
        }
        #endregion

        /// <summary>
        /// The call throws through Peek when the queue is empty. Taking the lock again is allowed
        /// because Monitor locks are reentrant.
        /// </summary>
        private ClientMessageQueueItemBase<TMessageQueueItemResponse> Dequeue()
        {
            // get access to the queue
            lock (this.queueAccessSynch)
            {
                // let the caller handle exceptions thrown by Peek()
                var item = this.Peek();

                this.messageQueue.RemoveAt(0);

                return item;
            }
        }

        /// <summary>
        /// Each item is cancelled independently. A throwing item does not stop the remaining items
        /// from being cancelled.
        /// </summary>
        private void CancelAllPendingSendRequests()
        {
            // get access to the queue
            lock (this.queueAccessSynch)
            {
                // go over the queue
                foreach (var messageQueueItem in this.messageQueue)
                {
                    try
                    {
                        // cancel each message
                        messageQueueItem.CancelMessage();
                    }
                    catch(Exception exp)
                    {}
                }
            }

        }

        /// <summary>
        /// Carries the item that exhausted its delivery attempts, together with the exception from
        /// its final attempt.
        /// </summary>
        public class ItemMaxDeliveryAttemptsReachedEventArgs : EventArgs
        {
            private readonly IClientMessageQueueItem<TMessageQueueItemResponse> queueItem;
            private readonly Exception deliveryException;

            public ItemMaxDeliveryAttemptsReachedEventArgs(IClientMessageQueueItem<TMessageQueueItemResponse> queueItem, Exception deliveryException)
            {
                this.deliveryException = deliveryException;
                this.queueItem = queueItem;
            }

            public IClientMessageQueueItem<TMessageQueueItemResponse> QueueItem 
            { 
                get
                {
                    return queueItem;
                }
            }

            public Exception DeliveryException 
            { 
                get
                {
                    return this.deliveryException;
                }
            }
        }
    }
}
