// Stand-in for the partner video platform: login page, config XML and its refresh, update feed and file, and the media API, keeping all it is sent in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace StandInServer
{
    public class PartnerPlatform : IDisposable
    {
        public class Item
        {
            public string Id, Kind;
            public NameValueCollection Fields;
            public MemoryStream Data = new MemoryStream();
            public bool Complete;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _updateFolder;
        private readonly Dictionary<string, string> _logins = new Dictionary<string, string>(), _apiSessions = new Dictionary<string, string>();
        private readonly List<string> _partners = new List<string>();
        private int _next;

        public readonly Dictionary<string, Item> Items = new Dictionary<string, Item>();
        public string BaseUrl { get; private set; }
        public int ConfigRequests { get; private set; }

        public PartnerPlatform(int port, string updateFolder)
        {
            BaseUrl = "http://127.0.0.1:" + port;
            _updateFolder = updateFolder;
            _listener.Prefixes.Add(BaseUrl + "/");
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = _listener.GetContext(); } catch { return; }
                    try { Handle(ctx); } catch (Exception e) { Console.WriteLine(e.Message); }
                    try { ctx.Response.Close(); } catch { }
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        public IEnumerable<Item> Of(string kind)
        {
            lock (Items) return Items.Values.Where(x => x.Kind == kind).ToList();
        }

        private void Handle(HttpListenerContext ctx)
        {
            var q = ctx.Request.QueryString;
            var path = ctx.Request.Url.AbsolutePath.Trim('/').Split('/');
            string user;
            switch (path[0])
            {
                case "login":
                    // Without a user the page is a sign-in form; with one it signs in and carries the config address.
                    if (string.IsNullOrEmpty(q["user"]))
                    {
                        Send(ctx, "text/html", "<html><body><form action=\"/login\">User <input name=\"user\"/><input type=\"submit\"/></form></body></html>");
                        return;
                    }
                    var ks = Guid.NewGuid().ToString("N");
                    lock (Items) _logins[ks] = q["user"];
                    var uri = Convert.ToBase64String(Encoding.UTF8.GetBytes(BaseUrl + "/config?ks=" + ks));
                    Send(ctx, "text/html", "<html><body>Signed in as " + WebUtility.HtmlEncode(q["user"]) + "<div id=\"configuri\">" + uri + "</div></body></html>");
                    return;
                case "config":
                    // Every config read (sign-in or refresh) hands out a fresh API session.
                    lock (Items)
                    {
                        if (q["ks"] == null || !_logins.TryGetValue(q["ks"], out user))
                        {
                            ctx.Response.StatusCode = 403;
                            return;
                        }
                        var apiks = Guid.NewGuid().ToString("N");
                        _apiSessions[apiks] = user;
                        ConfigRequests++;
                        Send(ctx, "text/xml", new XElement("config",
                            new XElement("ks", q["ks"]), new XElement("apiks", apiks),
                            new XElement("appHost", BaseUrl), new XElement("appUri", "/config"),
                            new XElement("partnerId", PartnerId(user)), new XElement("serviceUrl", BaseUrl + "/api"),
                            new XElement("entryUrl", BaseUrl + "/entries"), new XElement("clientUpdateUrl", BaseUrl + "/update"),
                            new XElement("clientLicense", "0"),
                            new XElement("appUser", new XElement("userId", user))).ToString());
                    }
                    return;
                case "update":
                    Update(ctx, path);
                    return;
                case "entries":
                    lock (Items)
                        Send(ctx, "text/xml", new XElement("entries", Of("media").Select(e => new XElement("entry", new XAttribute("id", e.Id),
                            e.Fields.AllKeys.Where(k => k != "ks").Select(k => new XAttribute(k, e.Fields[k])), Describe(e),
                            Items.Values.Where(x => x.Fields["entryId"] == e.Id).Select(x => new XElement(x.Kind, new XAttribute("id", x.Id), Describe(x)))))).ToString());
                    return;
                case "api":
                    Send(ctx, "text/xml", new XElement("xml", new XElement("result", Api(ctx, path[1] + "/" + path[2], q))).ToString());
                    return;
            }
            ctx.Response.StatusCode = 404;
        }

        private object Api(HttpListenerContext ctx, string call, NameValueCollection q)
        {
            string user;
            lock (Items)
                if (q["ks"] == null || !_apiSessions.TryGetValue(q["ks"], out user) || q["partnerId"] != PartnerId(user).ToString())
                    return Error("INVALID_KS", "Invalid KS or partner");
            Item item;
            switch (call)
            {
                case "uploadtoken/upload":
                    if ((item = Find(q["uploadTokenId"], "uploadtoken")) == null) return Error("UPLOAD_TOKEN_NOT_FOUND", q["uploadTokenId"]);
                    var body = new MemoryStream();
                    ctx.Request.InputStream.CopyTo(body);
                    lock (item)
                    {
                        if (q["resume"] != "True") item.Data.SetLength(0);
                        var at = long.Parse(q["resumeAt"]);
                        item.Data.Position = at >= 0 ? at : item.Data.Length;
                        body.WriteTo(item.Data);
                        item.Complete = q["finalChunk"] == "True";
                    }
                    return Id(item);
                case "media/addContent":
                case "thumbasset/setContent":
                    item = Find(q["entryId"] ?? q["id"], call.Split('/')[0]);
                    var token = Find(q["token"], "uploadtoken");
                    if (item == null || token == null) return Error("ENTRY_ID_NOT_FOUND", q["entryId"] ?? q["id"]);
                    if (!token.Complete) return Error("UPLOAD_TOKEN_NOT_COMPLETED", token.Id);
                    item.Data = new MemoryStream(token.Data.ToArray());
                    item.Complete = true;
                    return Id(item);
                case "media/delete":
                    if (Find(q["entryId"], "media") == null) return Error("ENTRY_ID_NOT_FOUND", q["entryId"]);
                    lock (Items)
                        foreach (var x in Items.Values.Where(x => x.Id == q["entryId"] || x.Fields["entryId"] == q["entryId"]).ToList())
                            Items.Remove(x.Id);
                    return null;
                case "thumbasset/setAsDefault":
                    if ((item = Find(q["id"], "thumbasset")) == null) return Error("ENTRY_ID_NOT_FOUND", q["id"]);
                    Find(item.Fields["entryId"], "media").Fields["defaultThumbAssetId"] = item.Id;
                    return Id(item);
                case "uploadtoken/add":
                case "media/add":
                case "cuepoint/add":
                case "thumbasset/add":
                    // What an item refers to must exist.
                    foreach (var r in new[] { "entryId", "parentEntryId", "cuePointId" }.Where(r => q[r] != null))
                        if (Find(q[r], r == "cuePointId" ? "cuepoint" : "media") == null) return Error("ENTRY_ID_NOT_FOUND", q[r]);
                    item = new Item { Kind = call.Split('/')[0], Fields = new NameValueCollection(q) };
                    lock (Items) Items[item.Id = item.Kind + "_" + ++_next] = item;
                    return Id(item);
            }
            return Error("SERVICE_FORBIDDEN", call);
        }

        private void Update(HttpListenerContext ctx, string[] path)
        {
            var files = _updateFolder == null ? new FileInfo[0] : new DirectoryInfo(_updateFolder).GetFiles();
            if (path.Length > 1)
            {
                var file = files.FirstOrDefault(f => f.Name == path[1]);
                if (file == null) ctx.Response.StatusCode = 404;
                else Send(ctx, "application/octet-stream", File.ReadAllBytes(file.FullName));
                return;
            }
            // The newest file named <name>_<major>_<minor>_<build>.<ext> above the asking version is the update.
            var q = ctx.Request.QueryString;
            object result;
            if (q["hashAlgorithm"] != "sha256" || q["version"] == null)
                result = new XElement("error", new XElement("code", "INVALID_REQUEST"), new XElement("message", "hashAlgorithm sha256 and version are required"));
            else
            {
                Func<string, Version> version = s => { Version v; return Version.TryParse(s.Replace('_', '.'), out v) ? v : null; };
                var newest = files.Where(f => f.Name.StartsWith(q["name"] + "_") && version(Path.GetFileNameWithoutExtension(f.Name).Substring(q["name"].Length + 1)) > version(q["version"]))
                    .OrderByDescending(f => version(Path.GetFileNameWithoutExtension(f.Name).Substring(q["name"].Length + 1))).FirstOrDefault();
                result = newest == null ? null : new XElement("info", new XElement("url", BaseUrl + "/update/" + newest.Name),
                    new XElement("hash", new XElement("value", Sha256(File.ReadAllBytes(newest.FullName)))));
            }
            Send(ctx, "text/xml", new XElement("xml", new XElement("result", result)).ToString());
        }

        private int PartnerId(string user)
        {
            if (!_partners.Contains(user)) _partners.Add(user);
            return 100 + _partners.IndexOf(user);
        }

        private Item Find(string id, string kind)
        {
            Item item;
            lock (Items) return id != null && Items.TryGetValue(id, out item) && item.Kind == kind ? item : null;
        }

        private static object[] Describe(Item x)
        {
            return new object[] { new XAttribute("size", x.Data.Length), new XAttribute("sha256", Sha256(x.Data.ToArray())) };
        }

        public static string Sha256(byte[] data)
        {
            using (var sha = SHA256.Create()) return BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "").ToLower();
        }

        private static XElement Id(Item item) { return new XElement("id", item.Id); }

        private static XElement Error(string code, string message)
        {
            return new XElement("error", new XElement("code", code), new XElement("message", message));
        }

        private static void Send(HttpListenerContext ctx, string type, string text) { Send(ctx, type + "; charset=utf-8", Encoding.UTF8.GetBytes(text)); }

        private static void Send(HttpListenerContext ctx, string type, byte[] data)
        {
            ctx.Response.ContentType = type;
            ctx.Response.KeepAlive = false;
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
        }
    }
}
