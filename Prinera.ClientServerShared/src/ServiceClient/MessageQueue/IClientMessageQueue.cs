/*
 * Declares a generic client message queue whose items must implement IClientMessageQueueItem with
 * the same response type, and which exposes an OperationStatusChanged event. It can be started and
 * stopped, holds a size limit, and can be written to a file through Flush or Save.
 */
using System;
using System.Xml.Serialization;

namespace Prinera.ClientServerShared.ServiceClient.MessageQueue
{
    public interface IClientMessageQueue<TMessageQueueItem, TMessageQueueItemResponse>
        where TMessageQueueItem : IClientMessageQueueItem<TMessageQueueItemResponse>
    {
        event EventHandler<MessageOperationStatusChangedEventArg<TMessageQueueItem, TMessageQueueItemResponse>> OperationStatusChanged;

        String Name { get; set; }

        [XmlIgnore]
        Boolean IsStarted { get; }

        Int32 QueueMessageCount { get; }

        Int32 QueueSizeLimit { get; set; }

        TMessageQueueItem[] Messages { get; }

        void Start();

        void Stop(bool cancelPendingRequests);

        /// <summary>
        /// shouldWakeupDequeuer defaults to true when omitted.
        /// </summary>
        void Enqueue(TMessageQueueItem message, Boolean shouldWakeupDequeuer = true);

        TMessageQueueItem Peek();

        void PurgeItem(Int32 index);

        void PurgeItem(TMessageQueueItem item);

        void Clear();

        void Flush(String filePath);

        void Save<TConcreteType>(String filePath);
    }
}
