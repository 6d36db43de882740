/*
 * Provides two implementations of IProductService. ProductServiceProxy forwards each call to the
 * WCF channel from ServiceProxyBase, checking some arguments first. ProductServiceProxyREST builds
 * a new ServiceProxyBaseREST for every call from ServiceEndpountUri plus a route, with XML bodies
 * for POST and PUT and query strings for GET. While a call is in flight its proxy is stored in
 * CurrentProxy, so CancelOperation on another thread can abort it, and the finally block clears
 * the stored proxy when the call ends. All access to the stored proxy goes through one lock
 * object.
 */
using System.Collections.Generic;
using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.ProductService.DataContracts;
using Prinera.ClientServerShared.ServiceClient.Proxy;
using Prinera.ClientServerShared.ServiceResponse;
using Prinera.ClientServerShared.Utilities;
using System;

namespace Prinera.ClientServerShared.ServiceClient.Proxy
{
    public class ProductServiceProxy : ServiceProxyBase<Prinera.ClientServerShared.ProductService.IProductService>, Prinera.ClientServerShared.ProductService.IProductService, IPingableService
    {
        /// <summary>
        /// Passes an empty address to the base class, which decides how the channel address is
        /// resolved.
        /// </summary>
        public ProductServiceProxy()
            : base(string.Empty)
        {
        }

        public ProductServiceProxy(string serviceAddressUri)
            : base(serviceAddressUri)
        {
        }

        public SimpleServiceResponse Ping(string pingContext)
        {
            return Proxy.Ping(pingContext);
        }

        public Prinera.ClientServerShared.ServiceResponse.ServiceResponse<Prinera.ClientServerShared.ProductService.DataContracts.ProductFeatureDefinition> GetProductFeatureDetails(AuthorizedRequest authorizedRequest)
        {
            // A null request is rejected here before the channel is called.
            ArgumentHelper.CheckNotNull<AuthorizedRequest>("AuthorizedRequestMessage", authorizedRequest);

            return Proxy.GetProductFeatureDetails(authorizedRequest);
        }

        public Prinera.ClientServerShared.ServiceResponse.ServiceResponse<ProductFeatureDefinition> GetUnRegisteredProductFeatureDetails(AuthorizedRequest authorizedRequest)
        {
            // No null check here, so a null request goes straight to the channel.
            return Proxy.GetUnRegisteredProductFeatureDetails(authorizedRequest);
        }

        public Prinera.ClientServerShared.ServiceResponse.ServiceResponse<List<Prinera.ClientServerShared.ProductService.DataContracts.ProductPricing>> GetProductPricing(AuthorizedRequest authorizedRequest)
        {
            ArgumentHelper.CheckNotNull<AuthorizedRequest>("AuthorizedRequestMessage", authorizedRequest);

            return Proxy.GetProductPricing(authorizedRequest);
        }

        public Prinera.ClientServerShared.ServiceResponse.SimpleServiceResponse ChangeProductSku(Prinera.ClientServerShared.ProductService.DataContracts.ProductSkuChangeRequest productSkuChangeRequest)
        {
            ArgumentHelper.CheckNotNull<ProductSkuChangeRequest>("ProductSkuChangeRequest", productSkuChangeRequest);

            return Proxy.ChangeProductSku(productSkuChangeRequest);
        }

        public ServiceResponse<EnterpriseProductLicense> GetLicenseDetails(string enterpriseId, string authBlob)
        {
            // Only authBlob is checked; enterpriseId may be null or empty.
            ArgumentHelper.CheckNotNullOrEmpty("authBlob", authBlob);

            return Proxy.GetLicenseDetails(enterpriseId, authBlob);
        }

        public ServiceResponse<ProfileInfo> GetPrineraProfile()
        {
            return Proxy.GetPrineraProfile();
        }
    }

    public class ProductServiceProxyREST : Prinera.ClientServerShared.ProductService.IProductService, IPingableService, IRESTfulServiceProxy
    {
        //------------------------------------------
        // Constructor
        //------------------------------------------
        public ProductServiceProxyREST()
        {
            // The lock must exist before any call; the URI constructor chains to this one, so both
            // constructors create it, and a null lock object would make every lock statement
            // throw.
            _proxyLock = new Object();
        }

        public ProductServiceProxyREST(string serviceEndpountUri) :this()
        {
            ServiceEndpountUri = serviceEndpountUri;
        }

        //------------------------------------------
        // IPingableService Methods
        //------------------------------------------
        public SimpleServiceResponse Ping(string pingContext)
        {
            try
            {
                // The context is appended to the query string as given; for example "abc" produces
                // "/ping?pingContext=abc" after the endpoint.
                var proxy = new ServiceProxyBaseREST<Type, SimpleServiceResponse>(
                                    ServiceEndpountUri + "/ping?pingContext="
                                    + pingContext);
                // Stored before the request starts so that CancelOperation can reach it while the
                // request is running.
                CurrentProxy = proxy;
                // GetServiceResponsePayloadObject returns the deserialized SimpleServiceResponse
                // from the body, while the other calls use GetServiceResponse to get a typed
                // ServiceResponse.
                return proxy.GetServiceResponsePayloadObject("GET", null, "xml");
            }
            finally
            {
                CurrentProxy = null;
            }
        }

        //------------------------------------------
        // IProductService Methods
        //------------------------------------------
        public Prinera.ClientServerShared.ServiceResponse.ServiceResponse<Prinera.ClientServerShared.ProductService.DataContracts.ProductFeatureDefinition> GetProductFeatureDetails(AuthorizedRequest authorizedRequest)
        {
            ArgumentHelper.CheckNotNull<AuthorizedRequest>("authorizedRequest", authorizedRequest);

            try
            {
                string requestHash;
                // The request is serialized to XML and sent as the POST body.
                string postData = Serialization.SerializeXMLWithContractSerializer<AuthorizedRequest>(authorizedRequest, out requestHash);
                var proxy = new ServiceProxyBaseREST<AuthorizedRequest, Prinera.ClientServerShared.ProductService.DataContracts.ProductFeatureDefinition>(
                                    ServiceEndpountUri + "/productfeaturedetails");
                CurrentProxy = proxy;
                return proxy.GetServiceResponse("POST", postData, "xml");
            }
            finally
            {
                CurrentProxy = null;
            }
        }

        /// <summary>
        /// No null check here, unlike GetProductFeatureDetails, so a null request goes to the
        /// serializer.
        /// </summary>
        public Prinera.ClientServerShared.ServiceResponse.ServiceResponse<ProductFeatureDefinition> GetUnRegisteredProductFeatureDetails(AuthorizedRequest authorizedRequest)
        {
            try
            {
                string requestHash;
                string postData = Serialization.SerializeXMLWithContractSerializer<AuthorizedRequest>(authorizedRequest, out requestHash);
                var proxy = new ServiceProxyBaseREST<AuthorizedRequest, Prinera.ClientServerShared.ProductService.DataContracts.ProductFeatureDefinition>(
                                    ServiceEndpountUri + "/unregisteredproductfeaturedetails");
                CurrentProxy = proxy;
                return proxy.GetServiceResponse("POST", postData, "xml");
            }
            finally
            {
                CurrentProxy = null;
            }
        }

        public Prinera.ClientServerShared.ServiceResponse.ServiceResponse<List<Prinera.ClientServerShared.ProductService.DataContracts.ProductPricing>> GetProductPricing(AuthorizedRequest authorizedRequest)
        {
            ArgumentHelper.CheckNotNull<AuthorizedRequest>("authorizedRequest", authorizedRequest);

            try
            {
                // Serialize authorizedRequest
                string requestHash;
                string postData = Serialization.SerializeXMLWithContractSerializer<AuthorizedRequest>(authorizedRequest, out requestHash);
                var proxy = new ServiceProxyBaseREST<AuthorizedRequest, List<Prinera.ClientServerShared.ProductService.DataContracts.ProductPricing>>(
                                    ServiceEndpountUri + "/productpricing");
                CurrentProxy = proxy;
                return proxy.GetServiceResponse("POST", postData, "xml");
            }
            finally
            {
                CurrentProxy = null;
            }
        }

        public Prinera.ClientServerShared.ServiceResponse.SimpleServiceResponse ChangeProductSku(Prinera.ClientServerShared.ProductService.DataContracts.ProductSkuChangeRequest productSkuChangeRequest)
        {
            ArgumentHelper.CheckNotNull<ProductSkuChangeRequest>("ProductSkuChangeRequest", productSkuChangeRequest);

            try
            {
                // Serialize productSkuChangeRequest
                string requestHash;
                string postData = Serialization.SerializeXMLWithContractSerializer<ProductSkuChangeRequest>(productSkuChangeRequest, out requestHash);

                // Rejects an empty serialization result before any request is made.
                ArgumentHelper.CheckNotNullOrEmpty("postData", postData);

                var proxy = new ServiceProxyBaseREST<ProductSkuChangeRequest, SimpleServiceResponse>(
                                    ServiceEndpountUri + "/product");
                CurrentProxy = proxy;
                // The SKU change is sent as PUT to the "/product" route, unlike the read calls.
                return proxy.GetServiceResponse("PUT", postData, "xml");
            }
            finally
            {
                CurrentProxy = null;
            }
        }

        public ServiceResponse<EnterpriseProductLicense> GetLicenseDetails(string enterpriseId, string authBlob)
        {
            ArgumentHelper.CheckNotNullOrEmpty("authBlob", authBlob);

            try
            {
                // Both values are placed in the query string as given; for example enterprise "E1"
                // and blob "XYZ" give "/license?entid=E1&auth=XYZ". A null enterpriseId becomes an
                // empty value.
                var proxy = new ServiceProxyBaseREST<string, EnterpriseProductLicense>(
                                   ServiceEndpountUri + "/license?entid=" + enterpriseId + "&auth=" + authBlob);
                CurrentProxy = proxy;
                return proxy.GetServiceResponse("GET", null, "xml");
            }
            finally
            {
                CurrentProxy = null;
            }
        }

        public ServiceResponse<ProfileInfo> GetPrineraProfile()
        {
            try
            {
                // Sends a GET to "/license?" with no query parameters and reads the body as a
                // ProfileInfo.
                var proxy = new ServiceProxyBaseREST<AuthorizedRequest, ProfileInfo>(
                                   ServiceEndpountUri + "/license?");
                CurrentProxy = proxy;

                return proxy.GetServiceResponse("GET", null, "xml");
            }
            finally
            {
                CurrentProxy = null;
            }
        }

        public string ServiceEndpountUri {get; set;}

        //------------------------------------------
        // IRESTfulServiceProxy Methods
        //------------------------------------------
        public void CancelOperation()
        {
            // Holding the lock while cancelling means the calling thread's finally block cannot
            // clear the proxy halfway through. Because Monitor locks are reentrant, the getter's
            // own lock inside this block does not deadlock. When no call is in flight, nothing
            // happens.
            lock (_proxyLock)
            {
                if (CurrentProxy != null)
                {
                    CurrentProxy.CancelOperation();
                }
            }
        }

        //------------------------------------------
        // Thread-safe access to proxy object
        //------------------------------------------
        IRESTfulServiceProxy CurrentProxy
        {
            // Every read and write of the stored proxy takes the same lock as CancelOperation.
            get { lock (_proxyLock) { return _proxyBase; } }
            set { lock (_proxyLock) { _proxyBase = value; } }
        }

        //Thread sync lock
        private Object                                  _proxyLock;

        /// <summary>
        /// Holds the proxy of the call in flight, or null between calls.
        /// </summary>
        IRESTfulServiceProxy                            _proxyBase;
    }
}
