/*
 * Thrown by a queue's Enqueue when the queue already holds its size limit; the rejected item is
 * available through ItemBeingEnqueued.
 */
using System;

namespace Prinera.ClientServerShared.ServiceClient.MessageQueue
{
    public class QueueSizeLimitReachedException<TMessageResponse> : ApplicationException
    {
        /// <summary>
        /// Set only by the item constructor; the other constructors leave it null.
        /// </summary>
        private readonly IClientMessageQueueItem<TMessageResponse> itemBeingEnqueued;

        public QueueSizeLimitReachedException()
        {
        }

        public QueueSizeLimitReachedException(IClientMessageQueueItem<TMessageResponse> itemBeingEnqueued)
        {
            this.itemBeingEnqueued = itemBeingEnqueued;
        }

        public QueueSizeLimitReachedException(string msg): base(msg)
        {}

        public QueueSizeLimitReachedException(string msg, Exception innerException): base(msg, innerException)
        { }

        public IClientMessageQueueItem<TMessageResponse> ItemBeingEnqueued
        {
            get
            {
                return this.itemBeingEnqueued;
            }
        }
    }
}
