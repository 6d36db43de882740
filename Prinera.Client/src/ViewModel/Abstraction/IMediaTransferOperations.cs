/*
 * Combines the transfer and ping service contracts and adds cancelling a transfer.
 */
using Prinera.ClientServerShared;
using Prinera.ClientServerShared.MediaService;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface IMediaTransferOperations : IMediaTransferService, IPingableService
    {
        void CancelMediaTransfer();
    }
}
