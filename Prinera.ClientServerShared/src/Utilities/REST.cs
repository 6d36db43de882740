/*
 * Carries objects in request headers. The store method serializes with the contract serializer,
 * Base64-encodes the UTF-8 text and writes it under the enum member's name. The get method
 * reverses this and returns default(T) when the headers are null, empty or missing that name.
 */
using System.Collections.Specialized;

namespace Prinera.ClientServerShared.Utilities
{
    public class REST
    {
        /// <summary>
        /// Header names are these member names exactly, through ToString, so renaming a member
        /// changes the header name that both sides must share.
        /// </summary>
        public enum RESTRequestHeaderId
        {
            MediaUploadRequest,
            MediaDownloadReuqest,
            IssueIdRequest,
            MedisaStorageStatusRequest,
            MediaMetadataRequest,
            AuthorizedRequest,
            AuthorizedRequestMessage,
            MediaToChannelRequest,
            ProductSkuChangeRequest,
            SigninRequest,
            RecordingSessionUploadCompleteRequest,
            TrackingAccessToken,
            TranscodeMediaUploadRequest
        };

        public static T GetObjectFromRestCallHeaders<T>(NameValueCollection headers, RESTRequestHeaderId headerId)
        {
            if (headers != null && headers.Count> 0 && headers[headerId.ToString()] != null)
            {
                return Serialization.DeSerializeXMLWithContractSerializer<T>(DataEncoding.DecodeFromBase64(headers[headerId.ToString()]));
            }

            return default(T);
        }

        public static void StoreObjectInRestCallHeaders<T>(NameValueCollection headers, RESTRequestHeaderId headerId, T objectToStore)
        {
            string finalData;
            var encodedSerialized = DataEncoding.EncodeToBase64(Serialization.SerializeXMLWithContractSerializer<T>(objectToStore, out finalData));
            // NameValueCollection.Add appends a second value to an existing name, so an existing
            // header is overwritten through the indexer instead.
            if (headers[headerId.ToString()] == null)
            {
                headers.Add(headerId.ToString(), encodedSerialized);
            }
            else
            {
                headers[headerId.ToString()] = encodedSerialized;
            }
        }
    }
}
