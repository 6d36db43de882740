using Prinera.ClientServerShared.ServiceResponse;
using System.ServiceModel;

namespace Prinera.ClientServerShared.ServiceClient
{
    /// <summary>
    /// Base interface for defining the common characteristics of a RESTful service proxy.
    /// </summary>
    public interface IRESTfulServiceProxy : IPingableService
    {
        /// <summary>
        /// The property name is spelled this way in every implementation, so renaming it breaks
        /// them all.
        /// </summary>
        string ServiceEndpountUri { get;set; }

        void CancelOperation();
    }

}
