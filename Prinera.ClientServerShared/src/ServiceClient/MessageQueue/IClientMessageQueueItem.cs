/*
 * Declares a queue item that tracks its creation and delivery attempts and, from ProcessMessage,
 * returns a response while handing any Exception back through an out parameter.
 */
using System;

namespace Prinera.ClientServerShared.ServiceClient.MessageQueue
{
    public interface IClientMessageQueueItem<TMessageResponse>
    {
        Guid QueueItemId { get; }

        DateTime CreationTimeUtc { get; }

        DateTime LastDeliveryAttemptTimeUtc { get; set; }

        int MaxDeliveryAttempts { get; set; }

        int CurrentDeliveryAttempts { get; }

        bool IsCancelProcessMessageRequested { get; }

        TMessageResponse ProcessMessage(out Exception exception);

        void CancelMessage();

    }
}
