#region Usings

using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

#endregion

namespace Prinera.ClientServerShared.ServiceClient
{
    /// <summary>
    /// Base WCF proxy class that every specific WCF service proxy will extend
    /// </summary>
    /// <typeparam name="TService">Specific service type</typeparam>
    public class ServiceProxyBase<TService> where TService : IPingableService
    {
        #region private and protected members

        private readonly object _proxyLock;
        private TService _proxy;
        private bool _proxyIsFaulted;

        private const int WcfSendDataTimeoutMins = 1440;
        private const int WcfReceiveDataTimeoutMins = 1;
        private const int WcfOpenCloseCallTimeoutSecs = 30;

        private BasicHttpBinding _binding;
        private EndpointAddress _endpointAddress;

        #endregion

        #region public properties

        /// <summary>
        /// Constructor when caller does not know about the transfer mode
        /// </summary>
        /// <param name="endpointAddress">Endpoint address of the service</param>
        protected ServiceProxyBase(string endpointAddress)
        {
            if (endpointAddress.StartsWith("https://", System.StringComparison.InvariantCultureIgnoreCase))
            {
                this.SecurityMode = BasicHttpSecurityMode.Transport;
            }
            else
            {
                this.SecurityMode = BasicHttpSecurityMode.None;
            }

            this.ServiceTransferMode = TransferMode.Streamed;
            this.EndpointAddress = endpointAddress;
            this._proxyLock = new object();
        }

        /// <summary>
        /// Constructor when caller knows about the transfer mode
        /// </summary>
        /// <param name="endpointAddress">Endpoint address of the service</param>
        /// <param name="transferMode">Indicates whether the service call is a download or an upload</param>
        protected ServiceProxyBase(string endpointAddress, TransferMode transferMode)
            : this(endpointAddress)
        {
            this.ServiceTransferMode = transferMode;
        }

        /// <summary>
        /// Http(s) endpoint address
        /// Populated via the constructor
        /// </summary>
        public string EndpointAddress { get; set; }

        /// <summary>
        /// Indicate whether the service call is a download or an upload
        /// </summary>
        public TransferMode ServiceTransferMode { get; set; }

        /// <summary>
        /// Indicate whether the service call uses SSL
        /// </summary>
        public BasicHttpSecurityMode SecurityMode { get; set; }

        /// <summary>
        /// Cancel an in-progress web request
        /// </summary>
        public void CancelOperation()
        { 
            this.CleanupProxy();
        }

        /// <summary>
        /// Return a WCF BasicHttpBinding instance to be used for service communication
        /// </summary>
        public virtual Binding ServiceBinding
        {
            get
            {
                if (this._binding == null)
                {
                    this._binding = new BasicHttpBinding()
                                        {
                                            MaxReceivedMessageSize = int.MaxValue,
                                            MaxBufferSize = 1048576, // 1 MB buffer as a staging area before being put on the stream source or destination (client or server)
                                            MaxBufferPoolSize = int.MaxValue, // we won't be doing many requests at the same time
                                            CloseTimeout = new TimeSpan(0, WcfOpenCloseCallTimeoutSecs, 0),
                                            OpenTimeout = new TimeSpan(0, WcfOpenCloseCallTimeoutSecs, 0),
                                            SendTimeout = new TimeSpan(0, WcfSendDataTimeoutMins, 0), //Essentially remove the send timeout check
                                            ReceiveTimeout = new TimeSpan(0, WcfReceiveDataTimeoutMins, 0),
                                            TransferMode = this.ServiceTransferMode,
                                            Security = { Mode = this.SecurityMode }
                                        };

                    if (this._binding.TransferMode == TransferMode.Buffered)
                    {
                        this._binding.MaxBufferSize = (int)this._binding.MaxReceivedMessageSize;
                    }

                    this._binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
                    this._binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
                    this._binding.ReaderQuotas.MaxDepth = int.MaxValue;
                    this._binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
                    this._binding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
                    
                }

                return this._binding;
            }
        }

        /// <summary>
        /// Return a WCF EndpointAddress instance to be used for service communication
        /// </summary>
        public virtual EndpointAddress ServiceEndpointAddress
        {
            get
            {
                if (this._endpointAddress == null)
                {
                    this._endpointAddress = new EndpointAddress(this.EndpointAddress);
                }

                return this._endpointAddress;
            }
        }

        /// <summary>
        /// Return the WCF proxy
        /// </summary>
        protected TService Proxy
        {
            get
            {
                bool brandNewProxy;
                TService lProxy = this.GetProxy(out brandNewProxy);
                try
                {
                    if (brandNewProxy)
                    {
                        return lProxy;
                    }
                    else
                    {
                        if (lProxy.Ping("proxyCreate").Error.Code == 0)
                        {
                            return lProxy;
                        }
                    }
                }
                catch (Exception)
                {
                    lProxy = GetProxy(out brandNewProxy);
                }

                return lProxy;
            }
        }

        /// <summary>
        /// Return the WCF proxy as well as an indication of whether it's new or being used
        /// </summary>
        /// <param name="brandNewProxy">Is it a new proxy or being reused?</param>
        /// <returns></returns>
        protected TService GetProxy(out bool brandNewProxy)
        {
            brandNewProxy = false;
            lock (this._proxyLock)
            {
                if (this._proxy != null && !this._proxyIsFaulted)
                {
                    return this._proxy;
                }

                if (this._proxyIsFaulted)
                {
                    this.CleanupProxy();
                    this._proxyIsFaulted = false;
                }

                this.CreateProxyChannel();
                brandNewProxy = true;
                return this._proxy;
            }
        }

        /// <summary>
        /// Cleanup the proxy
        /// </summary>
        protected void CleanupProxy()
        {
            if (this._proxy != null)
            {
                try
                {
                    IClientChannel lChannel = this._proxy as IClientChannel;
                    if (lChannel != null)
                    {
                        lChannel.Abort();
                        lChannel.Close();
                    }
                }
                catch (Exception)
                {
                }

                this._proxy = default(TService);
            }
        }

        #endregion

        #region private and protected members

        private void CreateProxyChannel()
        {
            CustomBinding lCustombinding = new CustomBinding(ServiceBinding);
            HttpTransportBindingElement lHTTPtbe = lCustombinding.Elements.Find<HttpTransportBindingElement>();
            lHTTPtbe.KeepAliveEnabled = false;
            lHTTPtbe.UseDefaultWebProxy = true;

            ChannelFactory<TService> lChFactory = new ChannelFactory<TService>(lCustombinding, this.ServiceEndpointAddress);
            this._proxy = lChFactory.CreateChannel();

            ((IClientChannel)this._proxy).Faulted += OnPrineraMediaTransferServiceProxyFaulted;
        }

        private void OnPrineraMediaTransferServiceProxyFaulted(object sender, EventArgs e)
        {
            this._proxyIsFaulted = true;
        }
        #endregion
    }
}
