/*
 * Subclasses the shared media metadata service proxy, adding only a parameterless constructor that
 * calls its base.
 */
using Prinera.ClientServerShared.ServiceClient.Proxy;

namespace Prinera.Client.ViewModel.MediaManager
{
    public class MediaMetadataServiceClient: MediaMetadataServiceProxy
    {
        public MediaMetadataServiceClient() : base()
        {
            
        }
    }
}
