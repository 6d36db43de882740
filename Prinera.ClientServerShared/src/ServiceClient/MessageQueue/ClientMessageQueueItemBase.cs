/*
 * Abstract base for a unit of queued work. ProcessMessage performs the delivery and reports
 * failure through its out parameter, and the queue counts failed attempts against
 * MaxDeliveryAttempts to decide when to drop the item. The members marked as data members are what
 * survive a save and reload of the queue.
 */
using System;
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.ServiceClient.MessageQueue
{
    using Properties;
    
    /// <summary>
    /// KnownType lets the serializer restore upload items from an array typed as this base class.
    /// </summary>
    [DataContract(Namespace = "http://www.prinera.com/services/namespace/ClientMessageQueueItemBase")]
    [KnownType(typeof(ClientServerShared.ServiceClient.MediaTransferManager.UploadMediaTransferQueueItem))]
    public abstract class ClientMessageQueueItemBase<TMessageResponse> : IClientMessageQueueItem<TMessageResponse>, IDeserializationCallback
    {
        public abstract TMessageResponse ProcessMessage(out Exception exception);

        public abstract Guid GetMessageId();

        public abstract void CancelMessage();
       
        /// <summary>
        /// Takes the attempt limit from settings; the 1 set in Initialize is always overwritten by
        /// the constructor.
        /// </summary>
        public ClientMessageQueueItemBase()
            :this(Settings.Default.MessageQueueDefaultMaxDeliveryAttempts)
        {
        }

        protected ClientMessageQueueItemBase(int maxDeliveryAttempts)
        {
            this.Initialize();

            this.MaxDeliveryAttempts = maxDeliveryAttempts;
        }

        public virtual void OnDeserialization(object sender)
        { }

        #region Properties        
        [DataMember]
        public Guid QueueItemId { get; protected set; }

        [DataMember]
        public DateTime CreationTimeUtc { get; private set; }

        [DataMember]
        public DateTime LastDeliveryAttemptTimeUtc { get; set; }

        [DataMember]
        public int MaxDeliveryAttempts { get; set; }

        /// <summary>
        /// Raised by the queue after each failed attempt; once it reaches MaxDeliveryAttempts, the
        /// queue removes the item unless it is flushing.
        /// </summary>
        [DataMember]
        public int CurrentDeliveryAttempts { get; set; }

        [DataMember]
        public bool IsCancelProcessMessageRequested { get; protected set; }

        #endregion

        private void Initialize()
        {
            this.QueueItemId = Guid.NewGuid();
            this.CreationTimeUtc = DateTime.UtcNow;
            this.MaxDeliveryAttempts = 1;
        }
    }
}
