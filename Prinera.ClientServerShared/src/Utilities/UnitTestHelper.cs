/*
 * Creates WCF client channels over BasicHttpBinding and sends plain HTTP requests to REST
 * endpoints, returning each response body as a string. Each proxy method builds a new
 * ChannelFactory, sets its binding and address, and returns CreateChannel. Where a proxy method
 * sets timeouts, it uses one hour for both send and receive. The REST helpers set the method and a
 * "text/" content type, write an optional body, then read the whole response. CopyStream pumps the
 * body for the stream-based REST overload.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.ServiceModel;
using System.Text;
using Prinera.ClientServerShared.MediaService;

namespace Prinera.ClientServerShared.Utilities
{
    public static class UnitTestHelper
    {
        /// <summary>
        /// Gets the service proxy.
        /// </summary>
        /// <typeparam name="T">Type of the service contract the caller is creating.</typeparam>
        /// <param name="serviceAddressUri">The service address URI.</param>
        /// <returns>A proxy to the service.</returns>
        public static T GetServiceProxy<T>(string serviceAddressUri)
        {
            var factory = new ChannelFactory<T>();
            factory.Endpoint.Binding = new BasicHttpBinding();
            factory.Endpoint.Address = new EndpointAddress(serviceAddressUri);
            // TimeSpan(0, 1, 0, 0) is days, hours, minutes, seconds, so sends and receives may
            // take up to one hour.
            factory.Endpoint.Binding.ReceiveTimeout = new TimeSpan(0, 1, 0, 0);
            factory.Endpoint.Binding.SendTimeout = new TimeSpan(0, 1, 0, 0);
            return factory.CreateChannel();
        }

        /// <summary>
        /// Gets the Media service proxy.
        /// </summary>
        /// <param name="serviceAddressUri">The service address URI.</param>
        /// <returns>A proxy to the service.</returns>
        public static IMediaMetadataService GetMediaMetadataServiceProxy(string serviceAddressUri)
        {
            // Keeps the BasicHttpBinding defaults, so unlike the other proxy helpers it has the
            // default timeouts and message size limits.
            var factory = new ChannelFactory<IMediaMetadataService>
                              {Endpoint = {Binding = new BasicHttpBinding(), Address = new EndpointAddress(serviceAddressUri)}};
            return factory.CreateChannel();
        }            

        /// <summary>
        /// Gets the service proxy.
        /// </summary>
        /// <typeparam name="T">Type of the service contract the caller is creating.</typeparam>
        /// <param name="serviceAddressUri">The service address URI.</param>
        /// <returns>A proxy to the service.</returns>
        public static T GetMediaTransferServiceProxy<T>(string serviceAddressUri)
        {
            var factory = new ChannelFactory<T>();
            var httpBinding = new BasicHttpBinding();
            // Both limits are raised together because, in the binding's default buffered transfer
            // mode, MaxBufferSize must equal MaxReceivedMessageSize or the channel fails to open.
            httpBinding.MaxReceivedMessageSize = Int32.MaxValue;
            httpBinding.MaxBufferSize = Int32.MaxValue;
            httpBinding.ReceiveTimeout = new TimeSpan(0, 1, 0, 0);
            httpBinding.SendTimeout = new TimeSpan(0, 1, 0, 0);

            factory.Endpoint.Binding = httpBinding;
            factory.Endpoint.Address = new EndpointAddress(serviceAddressUri);
            return factory.CreateChannel();
        }

        public static string GetServiceResponseForRestfulService(string uri, string method, string postData, string format)
        {
            HttpWebRequest req = HttpWebRequest.Create(uri) as HttpWebRequest;
            req.Method = method;
            
            // A format of "xml" gives the content type "text/xml".
            req.ContentType = "text/" + format;
            
            // With null or empty postData no request body is written, which suits GET requests.
            if (!string.IsNullOrEmpty(postData))
            {
                using(var stream = req.GetRequestStream())
                {
                    var data = Encoding.UTF8.GetBytes(postData.ToCharArray());
                    stream.Write(data, 0, data.Length);
                }
            }

            // GetResponse throws a WebException for error status codes, so callers get an
            // exception rather than an error body.
            using (HttpWebResponse response = (HttpWebResponse) req.GetResponse())
            {
                using (Stream responseStream = response.GetResponseStream())
                {
                    // StreamReader decodes as UTF-8 unless the response begins with a byte order
                    // mark.
                    using (StreamReader readStream = new StreamReader(responseStream))
                    {
                        return (readStream.ReadToEnd());
                    }
                }
            }
        }

        public static string GetServiceResponseForRestfulService<T>(string uri, string method, string format, REST.RESTRequestHeaderId headerId, T headerData, Stream postStream)
        {
            HttpWebRequest req = HttpWebRequest.Create(uri) as HttpWebRequest;
            req.Method = method;

            req.ContentType = "text/" + format;
            // Headers are set before GetRequestStream, because HttpWebRequest rejects header
            // changes once the request stream is open.
            REST.StoreObjectInRestCallHeaders(req.Headers, headerId, headerData);

            if (postStream != null)
            {
                // Reading Length needs a seekable postStream. The body is copied from its current
                // position, and the using block below disposes it, so the caller must not reuse
                // it.
                req.ContentLength = postStream.Length;
                using (var stream = req.GetRequestStream())
                {
                    using (postStream)
                    {
                        CopyStream(postStream, stream);
                    }
                }
            }

            using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
            {
                using (Stream responseStream = response.GetResponseStream())
                {
                    using (StreamReader readStream = new StreamReader(responseStream))
                    {
                        return (readStream.ReadToEnd());
                    }
                }
            }
        }

        /// <summary>
        /// Sends postData as UTF-8 and reads the reply, in the same way as the non-generic string
        /// overload.
        /// </summary>
        public static string GetServiceResponseForRestfulService<T>(string uri, string method, string postData, string format)
        {
            HttpWebRequest req = HttpWebRequest.Create(uri) as HttpWebRequest;
            req.Method = method;

            req.ContentType = "text/" + format;

            if (!string.IsNullOrEmpty(postData))
            {
                using (var stream = req.GetRequestStream())
                {
                    var data = Encoding.UTF8.GetBytes(postData.ToCharArray());
                    stream.Write(data, 0, data.Length);
                }
            }

            using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
            {
                using (Stream responseStream = response.GetResponseStream())
                {
                    using (StreamReader readStream = new StreamReader(responseStream))
                    {
                        return (readStream.ReadToEnd());
                    }
                }
            }
        }

        /// <summary>
        /// Copies in 64,000-byte chunks from the source's current position until Read returns 0;
        /// the destination is neither flushed nor closed here.
        /// </summary>
        public static void CopyStream(Stream sourceStream, Stream destinationStream)
        {
            var buffer = new Byte[64*1000];
            int nbytes;
            while ((nbytes = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                destinationStream.Write(buffer, 0, nbytes);
            }
        }
    }
}
