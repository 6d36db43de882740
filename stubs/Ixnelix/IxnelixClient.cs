// Stand-in for the partner platform's API client: only the members 012's UploadHelper calls, each one an HTTP call to ServiceUrl.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace Ixnelix
{
    public interface IIxnelixLogger { void Log(string msg); }

    public class IxnelixConfiguration
    {
        public string ServiceUrl { get; set; }
        public IIxnelixLogger Logger { get; set; }
    }

    public class IxnelixAPIException : Exception
    {
        public IxnelixAPIException(string code, string message) : base(message) { Code = code; }
        public string Code { get; private set; }
    }

    public enum IxnelixMediaType { VIDEO, AUDIO }
    public enum IxnelixThumbCuePointSubType { SLIDE }

    public class IxnelixUploadToken { public string Id; public string FileName; public long FileSize; }
    public class IxnelixUploadedFileTokenResource { public string Token; }
    public class IxnelixMediaEntry { public string Id; public string Name; public string Description; public IxnelixMediaType MediaType; public string ParentEntryId; public string Tags; }
    public class IxnelixThumbCuePoint { public string Id; public string Title; public string Description; public int StartTime; public string EntryId; public IxnelixThumbCuePointSubType SubType; }
    public class IxnelixThumbAsset { public string Id; }
    public class IxnelixTimedThumbAsset : IxnelixThumbAsset { public string CuePointId; }

    public class IxnelixClient
    {
        private readonly IxnelixConfiguration _config;

        public IxnelixClient(IxnelixConfiguration configuration)
        {
            _config = configuration;
            UploadTokenService = new UploadTokenService(this);
            MediaService = new MediaService(this);
            CuePointService = new CuePointService(this);
            ThumbAssetService = new ThumbAssetService(this);
        }

        public string KS { get; set; }
        public int PartnerId { get; set; }
        public CancellationToken AbortToken { get; set; }
        public UploadTokenService UploadTokenService { get; private set; }
        public MediaService MediaService { get; private set; }
        public CuePointService CuePointService { get; private set; }
        public ThumbAssetService ThumbAssetService { get; private set; }

        // POSTs service/action with its fields in the query and an optional body; returns the result element.
        internal XElement Call(string service, string action, Stream body, params object[] fields)
        {
            var query = HttpUtility.ParseQueryString("");
            query["ks"] = KS;
            query["partnerId"] = PartnerId.ToString();
            for (var i = 0; i < fields.Length; i += 2)
                if (fields[i + 1] != null) query[(string)fields[i]] = fields[i + 1].ToString();
            var url = _config.ServiceUrl.TrimEnd('/') + "/" + service + "/" + action + "?" + query;
            if (_config.Logger != null) _config.Logger.Log("POST " + service + "/" + action);

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.AllowWriteStreamBuffering = false;
            request.ContentLength = body == null ? 0 : body.Length - body.Position;
            using (AbortToken.Register(request.Abort))
            {
                using (var rs = request.GetRequestStream())
                    if (body != null) body.CopyTo(rs);
                string text;
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    text = reader.ReadToEnd();
                var result = XDocument.Parse(text).Root.Element("result");
                var error = result.Element("error");
                if (error != null)
                    throw new IxnelixAPIException((string)error.Element("code"), (string)error.Element("message"));
                return result;
            }
        }
    }

    public class UploadTokenService
    {
        private readonly IxnelixClient _c;
        internal UploadTokenService(IxnelixClient c) { _c = c; }

        public IxnelixUploadToken Add(IxnelixUploadToken token)
        {
            token.Id = (string)_c.Call("uploadtoken", "add", null, "fileName", token.FileName, "fileSize", token.FileSize).Element("id");
            return token;
        }

        public void Upload(string uploadTokenId, Stream fileData)
        {
            Upload(uploadTokenId, fileData, false, true, -1);
        }

        public void Upload(string uploadTokenId, Stream fileData, bool resume, bool finalChunk, long resumeAt)
        {
            _c.Call("uploadtoken", "upload", fileData, "uploadTokenId", uploadTokenId, "resume", resume, "finalChunk", finalChunk, "resumeAt", resumeAt);
        }
    }

    public class MediaService
    {
        private readonly IxnelixClient _c;
        internal MediaService(IxnelixClient c) { _c = c; }

        public IxnelixMediaEntry Add(IxnelixMediaEntry entry)
        {
            entry.Id = (string)_c.Call("media", "add", null, "name", entry.Name, "description", entry.Description,
                "mediaType", entry.MediaType, "parentEntryId", entry.ParentEntryId, "tags", entry.Tags).Element("id");
            return entry;
        }

        public IxnelixMediaEntry AddContent(string entryId, IxnelixUploadedFileTokenResource resource)
        {
            var r = _c.Call("media", "addContent", null, "entryId", entryId, "token", resource.Token);
            return new IxnelixMediaEntry { Id = (string)r.Element("id") };
        }

        public void Delete(string entryId)
        {
            _c.Call("media", "delete", null, "entryId", entryId);
        }
    }

    public class CuePointService
    {
        private readonly IxnelixClient _c;
        internal CuePointService(IxnelixClient c) { _c = c; }

        public IxnelixThumbCuePoint Add(IxnelixThumbCuePoint cuePoint)
        {
            cuePoint.Id = (string)_c.Call("cuepoint", "add", null, "entryId", cuePoint.EntryId, "title", cuePoint.Title,
                "description", cuePoint.Description, "startTime", cuePoint.StartTime, "subType", cuePoint.SubType).Element("id");
            return cuePoint;
        }
    }

    public class ThumbAssetService
    {
        private readonly IxnelixClient _c;
        internal ThumbAssetService(IxnelixClient c) { _c = c; }

        public IxnelixThumbAsset Add(string entryId, IxnelixThumbAsset asset)
        {
            var timed = asset as IxnelixTimedThumbAsset;
            asset.Id = (string)_c.Call("thumbasset", "add", null, "entryId", entryId, "cuePointId", timed == null ? null : timed.CuePointId).Element("id");
            return asset;
        }

        public IxnelixThumbAsset SetContent(string id, IxnelixUploadedFileTokenResource resource)
        {
            return new IxnelixThumbAsset { Id = (string)_c.Call("thumbasset", "setContent", null, "id", id, "token", resource.Token).Element("id") };
        }

        public void SetAsDefault(string id)
        {
            _c.Call("thumbasset", "setAsDefault", null, "id", id);
        }
    }
}
