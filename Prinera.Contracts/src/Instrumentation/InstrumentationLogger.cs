/*
 * Implements IInstrumentation by keeping one InstrumentationDataSet loaded from disk, appending
 * usage entries to the current session's record, and uploading the set to a tracking web service
 * on a thread-pool thread. LoadFile must run before StartNewSession or Upload, and StartNewSession
 * must run before any Log call, because those methods read fields that only these calls assign.
 * Upload first posts an AccessRequest to the authorize endpoint to obtain a token, then posts a
 * TrackingRequest carrying the set's JSON to the track endpoint. Both request bodies and both
 * replies are XML, written and read with DataContractSerializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Prinera.Contracts.Instrumentation.DataContracts;
using Prinera.Contracts.Interfaces;
using System.Xml;
using Prinera.Contracts.Utilities;
using Prinera.Contracts.Interfaces.Info;

namespace Prinera.Contracts.Instrumentation
{
	public class InstrumentationLogger : IInstrumentation
	{
		/// <summary>
		/// Current session's record; it is assigned only by StartNewSession and is also held in
		/// _dataSet's list.
		/// </summary>
		private InstrumentationData _instrumentationData;
		private InstrumentationDataSet _dataSet;
        /// <summary>
        /// Evaluated on every access, so a changed TRACKING_SERVER setting applies to the next
        /// request; a null setting selects the built-in endpoint.
        /// </summary>
        static string TrackingServer => AppSettings.Instance.GetValue<string>("TRACKING_SERVER") ?? "https://www.prinera.example/WS/PrineraTrackingService/Service.svc";
	    
	    #region IInstrumentation

        public void LoadFile(string file)
        {
            _dataSet = InstrumentationDataSet.LoadFrom(file);
        }

        public void Save(string file)
        {
            // Nothing has been loaded, so there is nothing to write.
            if (_dataSet == null)
                return;

            _dataSet.Save(file);
        }

        public WaitHandle Upload()
        {
            // The JSON is captured on the calling thread, so entries logged after this call are
            // not part of this upload.
            var uploadData = _dataSet.ToJson();
            // Keeps the list being uploaded so the failure path can tell whether StartNewSession
            // swapped in a new list in the meantime, and if so append these entries to it.
            var oldData = _dataSet.InstrumentationData;

		    // Starts unsignaled and is set when the worker finishes, on success or failure;
		    // callers wait on it to learn that the attempt is over.
		    ManualResetEvent promise = new ManualResetEvent(false);

        ThreadPool.QueueUserWorkItem( s =>
		    {
                try
                {
		        		var request = new AccessRequest
		        		              {
		        		              	PartnerName = DependencyInjector.Resolve<IInformation>()
		        		              		.ExtensionInfo().Partner,
		        		              	Secret = "YOUR-TRACKING-SECRET"
		        		              };
                    // A reply that does not parse makes GetToken throw when it reads Token, which
                    // lands in the catch below.
                    var token = GetToken(request);

                    var trackingrequest = new TrackingRequest()
                                      {
                                          TrackingId = Guid.NewGuid().ToString(),
                                          TrackingInfo = uploadData,
                                          Token = new AccessToken()
                                                  {
                                                      Nonce = Guid.NewGuid().ToString(),
                                                      Token = token
                                                  }
                                      };
                                      
                    var payload = SerializeXMLWithContractSerializer<TrackingRequest>(trackingrequest);
                    var result = GetServiceResponseForRestfulService(TrackingServer + "/track", "POST", payload, "text/xml");
                    var dataSet = DeSerializeXMLWithContractSerializer<TrackingServiceResponse>(result);
                    // A reply that does not parse comes back null and throws here, taking the same
                    // path as a nonzero error code.
                    if (dataSet.Error.Code != 0)
                    {
                        throw new Exception("Tracking service responsed with error code " + dataSet.Error.Code + ". Details:  " + dataSet.Error.Details);
                    }
                }
                catch (Exception)
                {
                    // ignore any exceptions and add back stashed data
                    if (!ReferenceEquals(_dataSet.InstrumentationData, oldData))
                        _dataSet.InstrumentationData.AddRange(oldData);
                }
                
                promise.Set();
            });

		    return promise;
        }

        public void StartNewSession()
        {
            // Replaces the list rather than clearing it, so an upload still holding the old list
            // keeps its reference; the new list starts with one fresh record.
            _dataSet.InstrumentationData = new List<InstrumentationData>();
            _instrumentationData = InstrumentationData.Create();
            _dataSet.InstrumentationData.Add(_instrumentationData);
        }

        public void LogVideoUsage(VideoUsage usage)
        {
            // Requires StartNewSession to have run first, because _instrumentationData is null
            // until then.
            _instrumentationData.AppUsage.Recordings.Add(usage);
        }

        public void LogEditUsage(EditUsage usage)
        {
            _instrumentationData.AppUsage.Edits.Add(usage);
        }

        public void LogUploadUsage(UploadUsage usage)
        {
            _instrumentationData.AppUsage.Uploads.Add(usage);
        }

        #endregion

		/// <summary>
		/// Posts the request to /authorize and returns the Token of the parsed reply.
		/// </summary>
		private string GetToken(AccessRequest accessRequest)
		{
			var payload = SerializeXMLWithContractSerializer<AccessRequest>(accessRequest);
			var serviceResponse = GetServiceResponseForRestfulService(TrackingServer + "/authorize", "POST", payload, "text/xml");
			return DeSerializeXMLWithContractSerializer<AccessTokenResponse>(serviceResponse).Token;
		}
        
		private static string SerializeXMLWithContractSerializer<T>(object objectToSerialize)
		{
			// The serializer is typed by T rather than by the object's runtime type, so the root
			// element name and namespace come from T's DataContract.
			var serializer = new DataContractSerializer(typeof(T));

			using (var stringwriter = new StringWriter())
			{
				using (var xmlWriter = new XmlTextWriter(stringwriter))
				{
					serializer.WriteObject(xmlWriter, objectToSerialize);
					return stringwriter.ToString();
				}
			}
		}

		/// <summary>
		/// Returns default(T), which is null for these contract classes, on any failure, including
		/// malformed XML or a root that does not match T.
		/// </summary>
		public static T DeSerializeXMLWithContractSerializer<T>(string serializedData)
		{
			try
			{
				var serializer = new DataContractSerializer(typeof(T));
				using (var stringReader = new StringReader(serializedData))
				using (var xmlReader = new XmlTextReader(stringReader))
				{
					// Prohibiting DTDs and clearing the resolver stop the reader from expanding
					// entity declarations or fetching external resources named in the payload.
					xmlReader.DtdProcessing = DtdProcessing.Prohibit;
					xmlReader.XmlResolver = null;
					return (T)serializer.ReadObject(xmlReader);
				}
			}
			catch
			{
			}
			return default(T);
		}

		private static string GetServiceResponseForRestfulService(string uri, string method, string postData, string format)
		{
			var request = WebRequest.Create(uri) as HttpWebRequest;
			request.Method = method;
			request.ContentType = format;

			// A body is written only when postData is non-empty, and it is encoded as UTF-8.
			if (string.IsNullOrEmpty(postData) == false)
			{
				using (var stream = request.GetRequestStream())
				{
					var buffer = Encoding.UTF8.GetBytes(postData.ToCharArray());
					stream.Write(buffer, 0, buffer.Length);
				}
			}
			// GetResponse throws WebException for error status codes, so callers only receive the
			// bodies of successful replies.
			using (var httpResponse = (HttpWebResponse)request.GetResponse())
			using (var stream = httpResponse.GetResponseStream())
			using (var streamReader = new StreamReader(stream))
			{
				return streamReader.ReadToEnd();
			}
		}
	}
}
