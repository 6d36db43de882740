/*
 * Carries one delivery attempt's outcome from a queue to its listeners: the item that ran, the
 * response it returned, and the exception, which is null when the attempt succeeded.
 */
using System;

namespace Prinera.ClientServerShared.ServiceClient.MessageQueue
{
    public class MessageOperationStatusChangedEventArg<TMessageOperation, TMessageOperationResponse> : EventArgs 
        where TMessageOperation : IClientMessageQueueItem<TMessageOperationResponse>
    {
        /// <summary>
        /// The queue uses this constructor and fills the properties one by one.
        /// </summary>
        public MessageOperationStatusChangedEventArg()
        {}

        public MessageOperationStatusChangedEventArg(TMessageOperation executingOperation, Exception operationException)
        {
            this.ExecutingOperation = executingOperation;
            this.OperationException = operationException;
        }

        public TMessageOperation ExecutingOperation { get; set; }

        public TMessageOperationResponse OperationResponse { get; set; }

        public Exception OperationException { get; set; }
    }
}
