/*
 * Exposes a single AttemptTransfer event that carries only plain EventArgs.
 */
using System;

namespace Prinera.ClientServerShared.ServiceClient.MediaTransferManager
{
    public interface IMediaTransferAttemptTrigger
    {
        event EventHandler<EventArgs> AttemptTransfer;
        
    }

}
