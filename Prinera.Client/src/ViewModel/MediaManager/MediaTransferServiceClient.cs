/*
 * Subclasses the shared REST media transfer proxy, adding only a parameterless constructor that
 * calls its base.
 */
using Prinera.ClientServerShared.ServiceClient.Proxy;

namespace Prinera.Client.ViewModel.MediaManager
{
    public class MediaTransferServiceClient : MediaTransferServiceProxyREST
    {
        public MediaTransferServiceClient():base()
        {
        }
    }
}
