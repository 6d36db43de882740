/*
 * Runs a minimal HTTP server for tests. Each request's path, headers and body are recorded in
 * Requests, then answered with the UTF-8 text the answer function returns for the path. A one-shot
 * timer disposes the server after 30 s as a backstop, and Dispose stops the listener, which ends
 * the background loop.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Prinera.Tests.Shared
{
    /// <summary>HTTP listener on 127.0.0.1 and a free port; answers each request with answer(path) and stops itself after 30 s.</summary>
    public sealed class LocalServer : IDisposable
    {
        /// <summary>
        /// Headers is the listener's own collection for that request.
        /// </summary>
        public class Received { public string Path; public NameValueCollection Headers; public string Body; }

        readonly HttpListener _listener = new HttpListener();
        readonly Timer _deadline;
        public readonly List<Received> Requests = new List<Received>();
        public string Url { get; }

        public LocalServer(Func<string, string> answer)
        {
            // The port is found free and released before the listener takes it here.
            Url = "http://127.0.0.1:" + FreePort();
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            // Fires once after 30000 ms; a period of Timeout.Infinite prevents repeats.
            _deadline = new Timer(_ => Dispose(), null, 30000, Timeout.Infinite);
            // A background thread, so it does not keep the test process alive.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // Blocks until a request arrives. Closing the listener makes this throw,
                        // and the catch ends the loop.
                        var context = _listener.GetContext();
                        var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        // Requests is locked because test code reads it from another thread.
                        lock (Requests) Requests.Add(new Received { Path = context.Request.Url.AbsolutePath, Headers = context.Request.Headers, Body = body });
                        var reply = Encoding.UTF8.GetBytes(answer(context.Request.Url.AbsolutePath));
                        context.Response.OutputStream.Write(reply, 0, reply.Length);
                        // Closing the response sends it; the body length is not set beforehand.
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            // Binding port 0 makes the system choose a free loopback port, which is read back
            // before the probe stops.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            _deadline.Dispose();
            // Dispose can run both from the timer and from a using block, so a failure closing the
            // listener is ignored.
            try { _listener.Close(); } catch (Exception) { }
        }
    }
}
