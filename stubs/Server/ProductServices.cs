// Stand-in for the product's own services that running jobs call, under /WS/: the error report (crash report, product log) and usage tracking (authorize, track), keeping all it is sent in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace StandInServer
{
    public class ProductServices : Listener
    {
        public class Record
        {
            public string Id, Kind, Owner;
            public XElement Body;
        }

        private const string Ns = "http://www.prinera.com/services/namespace/", TrackingNs = "http://www.prinera.example/services/namespace/";
        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();

        public readonly List<Record> Records = new List<Record>();

        public ProductServices(int port) : base("http://127.0.0.1:" + port + "/WS/")
        {
        }

        protected override void Handle(HttpListenerContext ctx)
        {
            var path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            var call = path.Substring(path.LastIndexOf('/') + 1);
            XNamespace t = TrackingNs + "TrackingService";
            string owner;
            switch (path.Substring(0, path.LastIndexOf('/')))
            {
                case "/WS/ClientDiagnosticService/Service.svc":
                    if (call != "crashreport" && call != "productlog") break;
                    // Reports and logs are filed under the issue id the client sends in its header.
                    var header = ctx.Request.Headers["IssueIdRequest"];
                    if (header == null)
                    {
                        Send(ctx, Response(Ns, 400, "IssueIdRequest header missing"));
                        return;
                    }
                    owner = XElement.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(header))).Elements().First(e => e.Name.LocalName == "IssueId").Value;
                    Send(ctx, Response(Ns, 0, Add(call, owner, XElement.Load(ctx.Request.InputStream)).Id));
                    return;
                case "/WS/PrineraTrackingService/Service.svc":
                    var body = XElement.Load(ctx.Request.InputStream);
                    if (call == "authorize")
                    {
                        var token = Guid.NewGuid().ToString("N");
                        owner = (string)body.Element(t + "PartnerName");
                        lock (Records) _tokens[token] = owner;
                        Send(ctx, new XElement(t + "AccessTokenResponse", new XElement(t + "PartnerName", owner), new XElement(t + "Token", token)));
                        return;
                    }
                    if (call != "track") break;
                    // Only a token handed out by authorize lets usage in.
                    lock (Records)
                        if (!_tokens.TryGetValue((string)body.Element(t + "Token")?.Element(t + "Token") ?? "", out owner))
                        {
                            Send(ctx, Response(TrackingNs, 401, "Invalid access token"));
                            return;
                        }
                    Send(ctx, Response(TrackingNs, 0, Add("track", owner, body).Id));
                    return;
            }
            ctx.Response.StatusCode = 404;
        }

        private Record Add(string kind, string owner, XElement body)
        {
            lock (Records)
            {
                var record = new Record { Id = kind + "_" + (Records.Count + 1), Kind = kind, Owner = owner, Body = body };
                Records.Add(record);
                return record;
            }
        }

        private static XElement Response(string ns, int code, string details)
        {
            XNamespace r = ns + "SimpleServiceResponse", e = ns + "ServiceError";
            return new XElement(r + "SimpleServiceResponse", new XElement(r + "Error", new XElement(e + "Code", code), new XElement(e + "Details", details)));
        }

        private static void Send(HttpListenerContext ctx, XElement xml)
        {
            Send(ctx, "text/xml", xml.ToString());
        }
    }
}
