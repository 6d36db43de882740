#region Usings

using System;
using System.IO;
using System.Net;
using System.Net.Mime;
using System.Text;
using System.Xml.Serialization;
using Prinera.ClientServerShared.ServiceResponse;
using Prinera.ClientServerShared.Utilities;

#endregion

namespace Prinera.ClientServerShared.ServiceClient
{
    /// <summary>
    /// Generic Base class to access RESTfull services
    /// </summary>
    /// <typeparam name="TRequestHeaderType">Object class type containing information about authorization details for the user on whose behalf the call is being made</typeparam>
    /// <typeparam name="TResponsePayloadObjectType">Object class type of the payload that is embedded as content in a service response</typeparam>
    public class ServiceProxyBaseREST<TRequestHeaderType, TResponsePayloadObjectType> : IRESTfulServiceProxy, IPingableService
    {
        #region private properties

        private const long MaxBufferedPostDataSize = 15667200;
        private const int RequestTimeoutMs = 21600000; // 6 hours
        private const int SIZE_PER_REQUEST = 64000;

        private object _activeRequestLock;
        private HttpWebRequest _activeRequest;

        /// <summary>
        /// Base Constructor
        /// </summary>
        /// <param name="serviceEndpountUri">Http(s) endpoint address</param>
        public ServiceProxyBaseREST(string serviceEndpountUri)
        {
            this._activeRequestLock = new Object();
            this.ServiceEndpountUri = serviceEndpountUri;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Http(s) endpoint address
        /// Populated via the constructor
        /// </summary>
        public string ServiceEndpountUri { get; set; }

        /// <summary>
        /// Cancel an in-progress web request
        /// </summary>
        public virtual void CancelOperation()
        {
            lock (this._activeRequestLock)
            {
                if (this.ActiveRequest != null)
                {
                    try
                    {
                        this.ActiveRequest.Abort();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Dummy realization of a method in a base interface.  Raises a 'Not Supported' exception in any class not extending the base class.
        /// </summary>
        /// <param name="pingContext">Single parameter that can be used to help will Ping, though not supported</param>
        /// <returns>Status of the service</returns>
        public virtual SimpleServiceResponse Ping(string pingContext)
        {
            throw new System.NotImplementedException("Ping is not supported in the base class");
        }

        /// <summary>
        /// Invoke a service query, get the response and deserialize it to a simple 'ServiceResponse' class
        /// </summary>
        /// <param name="method">HTTP verb used for the call (GET, PUT, POST, DELETE)</param>
        /// <param name="format">Payload type.  Can be 'xml' or 'json'</param>
        /// <param name="headerId">Name of the value in the request headers containing authorization details</param>
        /// <param name="requestHeaderType">Object containing the authorization details to be sent in the headers</param>
        /// <param name="postStream">Payload of what gets sent in the request. Set this to null of there is no payload.</param>
        /// <returns>Response string</returns>
        public string GetRawServiceResponseObjectAsString(string method, string format, string headerId, TRequestHeaderType requestHeaderType, System.IO.Stream postStream)
        {
            try
            {
                long lPostLength = postStream == null ? 0 : postStream.Length;
                HttpWebRequest lWebRequest = this.GetHttpRequest(method, "text/" + format, lPostLength);
                lWebRequest.Method = method;
                lWebRequest.ContentType = "text/" + format;

                StoreObjectInRestCallHeaders(lWebRequest.Headers, headerId, requestHeaderType);

                if (lPostLength > 0)
                {
                    lWebRequest.ContentLength = postStream.Length;
                    using (Stream lReqStream = lWebRequest.GetRequestStream())
                    {
                        using (postStream)
                        {
                            CopyStream(postStream, lReqStream);
                        }
                    }
                }

                using (HttpWebResponse response = (HttpWebResponse)lWebRequest.GetResponse())
                {
                    using (Stream myStream = response.GetResponseStream())
                    {
                        using (StreamReader lSrdResp = new StreamReader(myStream))
                        {
                            string lStrRetValue = lSrdResp.ReadToEnd();
                            return lStrRetValue;
                        }
                    }
                }
            }
            catch (WebException webException) when (webException.Response != null)
            {
                using (Stream myStream = webException.Response.GetResponseStream())
                {
                    using (StreamReader lSrdResp = new StreamReader(myStream))
                    {
                        return lSrdResp.ReadToEnd();
                    }
                }
            }
            finally
            {
                this.ActiveRequest = null;
            }
        }

        /// <summary>
        /// Invoke a service query, get the response and deserialize it to a generic object.
        /// This is used when the calling service will get back only the actual data.
        /// </summary>
        /// <param name="method">HTTP verb used for the call (GET, PUT, POST, DELETE)</param>
        /// <param name="postData">Payload of what gets sent in the request. Set this to null or String.Empty of there is no payload.</param>
        /// <param name="format">Payload type.  Can be 'xml' or 'json'</param>
        /// <returns>Response string</returns>
        public string GetServiceResponsePayloadObjectAsString(string method, string postData, string format)
        {
            try
            {
                HttpWebRequest lWebRequest = this.GetHttpRequest(method, "application/" + format, string.IsNullOrEmpty(postData) ? 0 : postData.Length);

                //Write the data to the request stream.
                if (!string.IsNullOrEmpty(postData))
                {
                    using (Stream lReqStream = lWebRequest.GetRequestStream())
                    {
                        byte[] unicodeBytes = System.Text.Encoding.UTF8.GetBytes(postData.ToCharArray());
                        lReqStream.Write(unicodeBytes, 0, unicodeBytes.Length);
                    }
                }

                using (HttpWebResponse response = (HttpWebResponse)lWebRequest.GetResponse())
                {
                    using (Stream myStream = response.GetResponseStream())
                    {
                        using (StreamReader lSrdResp = new StreamReader(myStream))
                        {
                            return lSrdResp.ReadToEnd();
                        }
                    }
                }

            }
            catch (WebException webException) when (webException.Response != null)
            {
                using (Stream myStream = webException.Response.GetResponseStream())
                {
                    using (StreamReader lSrdResp = new StreamReader(myStream))
                    {
                        return lSrdResp.ReadToEnd();
                    }
                }
            }
            finally
            {
                this.ActiveRequest = null;
            }
        }

        /// <summary>
        /// Invoke a service query, get the response and deserialize it to a generic object.
        /// This is used when the calling service will get back only the actual data.
        /// </summary>
        /// <param name="method">HTTP verb used for the call (GET, PUT, POST, DELETE)</param>
        /// <param name="postData">Payload of what gets sent in the request. Set this to null or String.Empty of there is no payload.</param>
        /// <param name="format">Payload type.  Can be 'xml' or 'json'</param>
        /// <returns>Response string</returns>
        public TResponsePayloadObjectType GetServiceResponsePayloadObject(string method, string postData, string format)
        {
            string lResponseData = this.GetServiceResponsePayloadObjectAsString(method, postData, format);

            //The response from the service call is the actual data. The server may or may not have dressed the data up
            //as a service response packet. Lets try to see if the data is embedded in a service response object
            TResponsePayloadObjectType lOutputValue = ServiceResponse<TResponsePayloadObjectType>.GetPayloadFromXMLResponse(lResponseData);

            //If we don't find the data as a complete service response, try to get it as just the object type
            if (lOutputValue == null)
            {
                lOutputValue = ServiceResponse<TResponsePayloadObjectType>.GetPayloadAsXMLResponse(lResponseData);
            }

            return lOutputValue;
        }

        /// <summary>
        /// Invoke a service query, get the response and deserialize it to a simple 'ServiceResponse' class
        /// </summary>
        /// <param name="method">HTTP verb used for the call (GET, PUT, POST, DELETE)</param>
        /// <param name="postData">Payload of what gets sent in the request. Set this to null or String.Empty of there is no payload.</param>
        /// <param name="format">Payload type.  Can be 'xml' or 'json'</param>
        /// <returns>Return a complete service response</returns>
        public ServiceResponse<TResponsePayloadObjectType> GetServiceResponse(string method, string postData, string format)
        {
            return ServiceResponse<TResponsePayloadObjectType>.GetFullServiceResponseObject(
                this.GetServiceResponsePayloadObjectAsString(method, postData, format));
        }

        /// <summary>
        /// Invoke a service query, get the response and deserialize it to a simple 'ServiceResponse' class
        /// </summary>
        /// <param name="method">HTTP verb used for the call (GET, PUT, POST, DELETE)</param>
        /// <param name="format">Payload type.  Can be 'xml' or 'json'</param>
        /// <param name="headerId">Name of the value in the request headers containing authorization details</param>
        /// <param name="requestHeaderType">Object containing the authorization details to be sent in the headers</param>
        /// <param name="postStream">Payload of what gets sent in the request. Set this to null of there is no payload.</param>
        /// <returns>Return a complete service response</returns>
        public ServiceResponse<TResponsePayloadObjectType> GetServiceResponse(string method, string format, string headerId, TRequestHeaderType requestHeaderType, Stream postStream)
        {
            return ServiceResponse<TResponsePayloadObjectType>.GetFullServiceResponseObject(
                this.GetRawServiceResponseObjectAsString(method, format, headerId, requestHeaderType, postStream));
        }

        /// <summary>
        /// Invoke a service query, get the response and deserialize it to the payload type
        /// This is used when the calling service will get back only the actual data.
        /// </summary>
        /// <param name="method">HTTP verb used for the call (GET, PUT, POST, DELETE)</param>
        /// <param name="format">Payload type.  Can be 'xml' or 'json'</param>
        /// <param name="headerId">Name of the value in the request headers containing authorization details</param>
        /// <param name="requestHeaderType">Object containing the authorization details to be sent in the headers</param>
        /// <param name="postStream">Payload of what gets sent in the request. Set this to null of there is no payload.</param>
        /// <returns>Return an object of payload type</returns>
        public TResponsePayloadObjectType GetServiceResponsePayloadObject(string method, string format, string headerId, TRequestHeaderType requestHeaderType, Stream postStream)
        {
            string lResponseData = this.GetRawServiceResponseObjectAsString(method, format, headerId, requestHeaderType, postStream);

            //The response from the service call is the actual data. The server may or may not have dressed the data up
            // as a service response packet. Lets try to see if the data is embedded in a service response object
            TResponsePayloadObjectType lOutputValue = ServiceResponse<TResponsePayloadObjectType>.GetPayloadFromXMLResponse(lResponseData);

            //If we don't find the data as a complete service response, try to get it as just the object type
            if (lOutputValue == null)
            {
                lOutputValue = ServiceResponse<TResponsePayloadObjectType>.GetPayloadAsXMLResponse(lResponseData);
            }

            return lOutputValue;
        }

        /// <summary>
        /// Invoke a service query, get the response and deserialize it to a simple 'ServiceResponseMessage' class
        /// </summary>
        /// <param name="method">HTTP verb used for the call (GET, PUT, POST, DELETE)</param>
        /// <param name="format">Payload type.  Can be 'xml' or 'json'</param>
        /// <param name="headerId">Name of the value in the request headers containing authorization details</param>
        /// <param name="requestHeaderType">Object containing the authorization details to be sent in the headers</param>
        /// <param name="postStream">Payload of what gets sent in the request. Set this to null of there is no payload.</param>
        /// <returns>Return a complete service response</returns>
        public ServiceResponseMessage<TResponsePayloadObjectType> GetServiceResponseMessage(string method, string format, string headerId, TRequestHeaderType requestHeaderType, Stream postStream)
        {
            return ServiceResponseMessage<TResponsePayloadObjectType>.GetFullServiceResponseObject(this.GetRawServiceResponseObjectAsString(method, format, headerId, requestHeaderType, postStream));
        }

        /// <summary>
        /// Invoke a service query, get the response and deserialize it to the payload type
        /// This is used when the calling service will get back only the actual data.
        /// </summary>
        /// <param name="method">HTTP verb used for the call (GET, PUT, POST, DELETE)</param>
        /// <param name="format">Payload type.  Can be 'xml' or 'json'</param>
        /// <param name="headerId">Name of the value in the request headers containing authorization details</param>
        /// <param name="requestHeaderType">Object containing the authorization details to be sent in the headers</param>
        /// <param name="postStream">Payload of what gets sent in the request. Set this to null of there is no payload.</param>
        /// <returns>Return an object of payload type</returns>
        public TResponsePayloadObjectType GetServiceResponseMessagePayloadObject(string method, string format, string headerId, TRequestHeaderType requestHeaderType, Stream postStream)
        {
            string lResponseData = this.GetRawServiceResponseObjectAsString(method, format, headerId, requestHeaderType, postStream);

            //The response from the service call is the actual data. The server may or may not have dressed the data up
            // as a service response packet. Lets try to see if the data is embedded in a service response object
            TResponsePayloadObjectType lOutputValue = ServiceResponseMessage<TResponsePayloadObjectType>.GetPayloadFromXMLResponse(lResponseData);

            //If we don't find the data as a complete service response, try to get it as just the object type
            if (lOutputValue == null)
            {
                lOutputValue = ServiceResponseMessage<TResponsePayloadObjectType>.GetPayloadAsXMLResponse(lResponseData);
            }

            return lOutputValue;
        }

        #endregion

        #region private/protected members

        private HttpWebRequest ActiveRequest
        {
            get
            {
                lock (this._activeRequestLock)
                {
                    return this._activeRequest;
                }
            }
            set
            {
                lock (this._activeRequestLock)
                {
                    this._activeRequest = value;
                }
            }
        }

        /// <summary>
        /// Sets up the base stuff for a web request
        /// </summary>
        /// <returns></returns>
        private HttpWebRequest GetHttpRequest(string method, string contentType, long postDataSize)
        {
            this.ActiveRequest = HttpWebRequest.Create(this.ServiceEndpountUri) as HttpWebRequest;
            this.ActiveRequest.Method = method;
            this.ActiveRequest.ContentType = contentType;
            this.ActiveRequest.AllowWriteStreamBuffering = postDataSize < MaxBufferedPostDataSize;
            this.ActiveRequest.KeepAlive = false;

            this.ActiveRequest.Timeout = RequestTimeoutMs;
            this.ActiveRequest.ReadWriteTimeout = RequestTimeoutMs;
            this.ActiveRequest.ServicePoint.ConnectionLeaseTimeout = RequestTimeoutMs;

            return this._activeRequest;
        }

        /// <summary>
        /// Sets up the headers on the service calls to manage authorization
        /// </summary>
        /// <param name="headers">Collection of basic web request headers (either client or server side)</param>
        /// <param name="headerId">Name of the value in the request headers containing authorization details</param>
        /// <param name="objectToStore">Object containing the authorization details to be sent in the headers</param>
        public static void StoreObjectInRestCallHeaders(System.Collections.Specialized.NameValueCollection headers, string headerId, TRequestHeaderType objectToStore)
        {
            string lTypeName;
            string lHeaderValue =
                DataEncoding.EncodeToBase64(Utilities.Serialization.SerializeXMLWithContractSerializer<TRequestHeaderType>(objectToStore, out lTypeName));
            if (headers[headerId] == null)
            {
                headers.Add(headerId, lHeaderValue);
            }
            else
            {
                headers[headerId] = lHeaderValue;
            }
        }

        /// <summary>
        /// Church and state separation.  Generic method to take one stream and copy it into another.  Used when generating content to be posted
        /// as a part of the web service request
        /// </summary>
        /// <param name="sourceStream">Source stream</param>
        /// <param name="destinationStream">Used for content to be sent to the web service</param>
        public static void CopyStream(Stream sourceStream, Stream destinationStream)
        {
            byte[] buffer = new byte[SIZE_PER_REQUEST];
            int bytesRead;
            while ((bytesRead = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                destinationStream.Write(buffer, 0, bytesRead);
            }
        }
        #endregion
    }
}
