/*
 * Subclasses the shared product service proxy, adding only a parameterless constructor that calls
 * its base.
 */
using Prinera.ClientServerShared.ServiceClient.Proxy;

namespace Prinera.Client.ViewModel.MediaManager
{
    public class ProductServiceClient : ProductServiceProxy
    {
        public ProductServiceClient() : base()
        {
        }
    }
}
