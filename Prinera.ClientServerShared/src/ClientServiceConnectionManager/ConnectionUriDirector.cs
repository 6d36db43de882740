using System;
using System.Collections.Generic;
using Prinera.ClientServerShared.Properties;

namespace Prinera.ClientServerShared.ClientServiceConnectionManager
{
    public class ConnectionUriDirector : IServiceConnectionManager
    {
        #region private member variables

        private string _webserviceBaseUri;
        private string _websiteBaseUri;

        /// <summary>
        /// Taken only while the service lookup is being rebuilt.
        /// </summary>
        private object _collectionsLock;

        /// <summary>
        /// Values have no scheme. A pair is present only when its setting is non-empty, so asking
        /// for any other pair makes the indexer in GetWebServiceUri throw KeyNotFoundException.
        /// </summary>
        private Dictionary<KeyValuePair<WebServiceType, WebServiceProtocol>, string> _serviceLookup;

        /// <summary>
        /// Holds the custom base exactly as passed, scheme included. Only its prefix is read later,
        /// to choose between http and https.
        /// </summary>
        private string _customServerBaseUri;
        #endregion

        #region public properties

        public ServerEnvironmentType EnvironmentType { get; private set; }

        #endregion

        #region constructor
        public ConnectionUriDirector()
        {
            _collectionsLock = new object();
        }

        #endregion

        #region public methods

        public string GetWebsiteBaseUri(bool useHttps = false)
        {
            if (IsCustomEnvironment())
            {
                return (_customServerBaseUri.StartsWith("https://")
                           ? "https://"
                           : "http://") + _websiteBaseUri;

            }

            return (useHttps ? "https://" : "http://") + _websiteBaseUri;
        }

        private bool IsCustomEnvironment()
        {
            // A Custom environment with an empty base, or with none recorded, is handled like the
            // fixed environments, so useHttps chooses the scheme.
            return EnvironmentType == ServerEnvironmentType.Custom && !string.IsNullOrEmpty(_customServerBaseUri);
        }

        public string GetWebserviceBaseUri(bool useHttps = false)
        {
            if (IsCustomEnvironment())
            {
                return (_customServerBaseUri.StartsWith("https://") 
                    ? "https://" 
                    : "http://") + _webserviceBaseUri;

            }
            
            return (useHttps ? "https://" : "http://") + _webserviceBaseUri;
        }

        public string GetWebServiceUri(WebServiceType webServiceType, WebServiceProtocol protocol, bool useHttps = false)
        {
                // The lookup runs before the environment check, so an absent pair throws whatever
                // the environment is.
                var webServiceAddress = _serviceLookup[new KeyValuePair<WebServiceType, WebServiceProtocol>(webServiceType, protocol)];
                
                if (IsCustomEnvironment())
                {
                    return (_customServerBaseUri.StartsWith("https://")
                        ? "https://"
                        : "http://") + webServiceAddress;

                }
                
                return (useHttps ? "https://" : "http://") + webServiceAddress;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Initialize the director
        /// </summary>
        /// <param name="serverEnvironmentType"></param>
        /// <param name="serverBaseUri">The base uri of the custom server; "/WS" is appended for the web services</param>
        public void Initialize(ServerEnvironmentType serverEnvironmentType, string serverBaseUri = null)
        {
            // Assigned before the switch, so it is already updated when the default case throws.
            EnvironmentType = serverEnvironmentType;

            switch (serverEnvironmentType)
            {
                case ServerEnvironmentType.Production:
                    _webserviceBaseUri = Settings.Default.WebServiceDomainProduction;
                    _websiteBaseUri = Settings.Default.WebsiteDomainProduction;
                    break;
                case ServerEnvironmentType.Staging:
                    _webserviceBaseUri = Settings.Default.WebServiceDomainStaging;
                    _websiteBaseUri = Settings.Default.WebsiteDomainStaging;
                    break;
                case ServerEnvironmentType.Development:
                    _webserviceBaseUri = Settings.Default.WebServiceDomainDevelopment;
                    _websiteBaseUri = Settings.Default.WebsiteDomainDevelopment;
                    break;
                case ServerEnvironmentType.Custom:
                    // A null base leaves the URI fields as any earlier call left them.
                    if (serverBaseUri != null)
                    {
                        _customServerBaseUri = serverBaseUri;

                        //remove http/https from the input
                        _websiteBaseUri = serverBaseUri.Replace("https://", string.Empty).Replace("http://", string.Empty);

                        _webserviceBaseUri = _websiteBaseUri.EndsWith("/") ? string.Format("{0}WS", _websiteBaseUri) : string.Format("{0}/WS", _websiteBaseUri);
                    }


                    break;
                default:
                    throw new ArgumentOutOfRangeException("serverEnvironmentType");
            }

            // The table must be rebuilt after every Initialize, because each stored address embeds
            // _webserviceBaseUri.
            BuildServiceUriHashTable();
        }

        private void BuildServiceUriHashTable()
        {
            lock (_collectionsLock)
            {
                if (_serviceLookup != null)
                {
                    _serviceLookup.Clear();
                }

                _serviceLookup = new Dictionary<KeyValuePair<WebServiceType, WebServiceProtocol>, string>();
                var pair = new KeyValuePair<WebServiceType, WebServiceProtocol>();

                // construct all service addresses
                const string appId = "ServiceAddress";

                foreach (var protocol in Enum.GetValues(typeof(WebServiceProtocol)))
                {
                    foreach (var endpoint in Enum.GetValues(typeof(WebServiceType)))
                    {
                        // The settings key joins the service type name, "ServiceAddress" and the
                        // protocol name. For example, a type named A and a protocol named B give
                        // the key "AServiceAddressB".
                        var constructKey = endpoint + appId + protocol;

                        var configValue = Settings.Default[constructKey] as string;

                        if (string.IsNullOrEmpty(configValue))
                        {
                            continue; //that service is not available on this endpoint
                        }

                        pair = new KeyValuePair<WebServiceType, WebServiceProtocol>((WebServiceType)endpoint, (WebServiceProtocol)protocol);
                        // The setting is a format string whose {0} receives the web service base.
                        // For example, "{0}/Auth.svc" with the base "host/WS" stores
                        // "host/WS/Auth.svc", and GetWebServiceUri adds the scheme later.
                        _serviceLookup.Add(pair, string.Format(configValue, _webserviceBaseUri));
                    }
                }
            }
        }
        #endregion
    }
}
