/*
 * Static helpers that resolve a service proxy from the container, point it at the endpoint the
 * shared connection manager gives for that service, and for SOAP proxies choose the transport
 * security mode. Each call resolves again and configures the returned instance, so a proxy
 * resolved directly from the container lacks this endpoint setup. Authentication and media
 * metadata throw InvalidOperationException with a localized message when the resolved object is
 * not a ServiceProxyBase. Media transfer and product accept either a SOAP or a REST proxy and
 * return anything else unconfigured, while diagnostics is always treated as REST.
 */
using System;
using Prinera.ClientServerShared.ClientServiceConnectionManager;
using Prinera.ClientServerShared.ServiceClient;
using Prinera.Contracts.Interfaces;
using Prinera.ClientServerShared.ClientAuthenticationService;
using Prinera.ClientServerShared.ClientDiagnosticService;
using Prinera.ClientServerShared.MediaService;
using Prinera.ClientServerShared.ProductService;
using Prinera.ClientServerShared.ServiceClient.Proxy;
using Prinera.Utilities.Localization;

namespace Prinera.Client.Utilities
{
    /// <summary>
    /// Helper class for web service proxy management.
    /// </summary>
    public class WebServiceProxyHelper
    {
        /// <summary>
        /// Gets the Authentication web service proxy instance.
        /// </summary>
        /// <returns>The web service proxy.</returns>
        public static IClientAuthenticationService GetAuthenticationServiceProxy()
        {
            IServiceConnectionManager connMgr = AppComposer.Resolve<IServiceConnectionManager>();

            // Only the Development environment asks for a plain-http login address; every other
            // environment gets the secured one.
            bool shouldUseUnsecuredHttpForLoginTestOnly =
                connMgr.EnvironmentType == ServerEnvironmentType.Development;

            // Held as object so the same instance can be tested against ServiceProxyBase and then
            // returned as the interface.
            object clientAuthSvcProxy = AppComposer.Resolve<IClientAuthenticationService>();

            ServiceProxyBase<IClientAuthenticationService> clientAuthenticationServiceProxy =
                clientAuthSvcProxy as ServiceProxyBase<IClientAuthenticationService>;

            if (clientAuthenticationServiceProxy != null)
            {
                string endPointAddress = connMgr.GetWebServiceUri(
                    WebServiceType.ClientAuthentication,
                    WebServiceProtocol.SOAP,
                    shouldUseUnsecuredHttpForLoginTestOnly);


                clientAuthenticationServiceProxy.EndpointAddress = endPointAddress;
                // Traced: Custom with an https address gives Transport, Custom with any other
                // address gives None, Development gives None, and every other environment gives
                // Transport.
                clientAuthenticationServiceProxy.SecurityMode = IsCustomSecureUri(connMgr, endPointAddress)
                    ? System.ServiceModel.BasicHttpSecurityMode.Transport
                    : shouldUseUnsecuredHttpForLoginTestOnly || IsCustomNonSecureUri(connMgr, endPointAddress)
                        ? System.ServiceModel.BasicHttpSecurityMode.None
                        : System.ServiceModel.BasicHttpSecurityMode.Transport;

            }
            else
            {
                string message =
                    LocalizationManager.GetValue("F_WebServiceProxyHelperClientAuthenticationServiceInstantiationErrorText");

                // Throws instead of returning a proxy that has no endpoint set.
                throw new InvalidOperationException(message);
            }

            // Returns the same resolved instance, now configured.
            return clientAuthSvcProxy as IClientAuthenticationService;
        }

        private static bool IsCustomSecureUri(
            IServiceConnectionManager connMgr, string webServiceUri)
        {
            // Only the scheme prefix is compared, case-sensitively, so an address starting with
            // "HTTPS:" counts as not secure.
            return connMgr.EnvironmentType == ServerEnvironmentType.Custom &&
                   webServiceUri.StartsWith("https:");
        }

        private static bool IsCustomNonSecureUri(
            IServiceConnectionManager connMgr, string webServiceUri)
        {
            // The exact complement of IsCustomSecureUri inside the Custom environment; both are
            // false in any other environment.
            return connMgr.EnvironmentType == ServerEnvironmentType.Custom &&
                   !webServiceUri.StartsWith("https:");
        }

        /// <summary>
        /// Gets the client diagnostics service proxy.
        /// </summary>
        public static IClientDiagnosticServiceProxyREST GetClientDiagnosticsServiceProxy()
        {
            // Resolved directly as the REST interface, so no type check is needed and the endpoint
            // is always set.
            IClientDiagnosticServiceProxyREST clientDiagnosticSvcProxy =
                AppComposer.Resolve<IClientDiagnosticServiceProxyREST>();

            IServiceConnectionManager connMgr =
                AppComposer.Resolve<IServiceConnectionManager>();

            clientDiagnosticSvcProxy.ServiceEndpountUri =
                connMgr.GetWebServiceUri(
                    WebServiceType.ClientDiagnostics,
                    WebServiceProtocol.REST,
                    false);

            return clientDiagnosticSvcProxy;
        }

        /// <summary>
        /// Gets the media metadata service web service proxy instance.
        /// </summary>
        /// <returns>The web service proxy.</returns>
        public static IMediaMetadataService GetMediaMetadataService()
        {
            IServiceConnectionManager connMgr = AppComposer.Resolve<IServiceConnectionManager>();

            object mediaMetadataSvcProxy = AppComposer.Resolve<IMediaMetadataService>();

            ServiceProxyBase<IMediaMetadataService> mediaMetadataServiceProxy =
                mediaMetadataSvcProxy as ServiceProxyBase<IMediaMetadataService>;

            if (mediaMetadataServiceProxy != null)
            {
                // Passes true as the third argument in every environment, unlike authentication,
                // which passes true only for Development.
                string endPointAddress = connMgr.GetWebServiceUri(
                    WebServiceType.MediaMetadata,
                    WebServiceProtocol.SOAP,
                    true);

                mediaMetadataServiceProxy.EndpointAddress = endPointAddress;
                // Only a Custom non-https address turns security off; every other case,
                // Development included, uses Transport.
                mediaMetadataServiceProxy.SecurityMode = IsCustomNonSecureUri(connMgr, endPointAddress)
                    ? System.ServiceModel.BasicHttpSecurityMode.None
                    : System.ServiceModel.BasicHttpSecurityMode.Transport;

            }
            else
            {
                string message =
                    LocalizationManager.GetValue("F_WebServiceProxyHelperMediaMetadataServiceInstantiationErrorText");

                // Same failure rule as authentication: a proxy that is not a ServiceProxyBase is
                // never returned.
                throw new InvalidOperationException(message);
            }

            return mediaMetadataSvcProxy as IMediaMetadataService;
        }

        /// <summary>
        /// Gets the media transfer service proxy.
        /// </summary>
        public static IMediaTransferService GetMediaTransferServiceProxy()
        {
            IMediaTransferService mediaMetadataSvcProxy =
                AppComposer.Resolve<IMediaTransferService>();

            IServiceConnectionManager connMgr =
                AppComposer.Resolve<IServiceConnectionManager>();


            // The SOAP proxy gets only its endpoint here; its security mode is not changed.
            if (mediaMetadataSvcProxy is ServiceProxyBase<IMediaTransferService>)
            {
                // Set the correct wcf service endpoint uri
                (mediaMetadataSvcProxy as ServiceProxyBase<IMediaTransferService>)
                    .EndpointAddress = connMgr.GetWebServiceUri(
                    WebServiceType.MediaTransfer,
                    WebServiceProtocol.SOAP,
                    false);
            }
            // If the proxy instance is REST based one, then use the below options
            else if (mediaMetadataSvcProxy is MediaTransferServiceProxyREST)
            {
                // Set the correct REST based service endpoint uri
                (mediaMetadataSvcProxy as MediaTransferServiceProxyREST)
                   .ServiceEndpountUri = connMgr.GetWebServiceUri(
                   WebServiceType.MediaTransfer,
                   WebServiceProtocol.REST,
                   true);
            }

            // Returned without any endpoint setup when it is neither a ServiceProxyBase nor a
            // MediaTransferServiceProxyREST.
            return mediaMetadataSvcProxy;
        }

        /// <summary>
        /// Gets the product service proxy.
        /// </summary>
        public static IProductService GetProductServiceProxy()
        {
            IProductService productSvcProxy =
                AppComposer.Resolve<IProductService>();

            // The SOAP branch below applies the same security rule as media metadata: None only
            // for a Custom non-https address.
            IServiceConnectionManager connMgr =
                AppComposer.Resolve<IServiceConnectionManager>();

            // If the proxy instance is wcf based one, then use the below options
            if (productSvcProxy is ServiceProxyBase<IProductService>)
            {
                // Set the correct wcf service endpoint uri
                string endPointAddress = connMgr.GetWebServiceUri(
                    WebServiceType.Product,
                    WebServiceProtocol.SOAP,
                    true);

                (productSvcProxy as ServiceProxyBase<IProductService>).EndpointAddress = endPointAddress;

                (productSvcProxy as ServiceProxyBase<IProductService>).SecurityMode = IsCustomNonSecureUri(connMgr, endPointAddress)
                    ? System.ServiceModel.BasicHttpSecurityMode.None
                    : System.ServiceModel.BasicHttpSecurityMode.Transport;

            }

            // If the proxy instance is REST based one, then use the below options
            else if (productSvcProxy is ProductServiceProxyREST)
            {
                // Set the correct REST based service endpoint uri
                (productSvcProxy as ProductServiceProxyREST)
                   .ServiceEndpountUri = connMgr.GetWebServiceUri(
                   WebServiceType.Product,
                   WebServiceProtocol.REST,
                   true);
            }

            // Returned without any endpoint setup when it is neither a ServiceProxyBase nor a
            // ProductServiceProxyREST.
            return productSvcProxy;
        }
    }
}
