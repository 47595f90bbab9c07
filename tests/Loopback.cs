/*
 * Runs a loopback HTTP server for tests. A background thread takes each request, records its path,
 * query and body, and writes the answer function's text as UTF-8 XML; a null answer becomes a 404
 * with an empty body. Dispose closes the listener, which makes GetContext throw and ends the
 * thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MIBERA.Tests
{
    /// <summary>A loopback HTTP server answering each request (path and query, posted body) as a page or service would.</summary>
    sealed class Loopback : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly List<string> Requests = new List<string>();

        public Loopback(string prefix, Func<HttpListenerRequest, string, string> answer)
        {
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext c;
                    try { c = listener.GetContext(); } catch { return; }
                    string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                    // Requests is locked because the test thread reads and clears it while this
                    // thread adds to it.
                    lock (Requests) Requests.Add(c.Request.Url.PathAndQuery + (body.Length > 0 ? " " + body : ""));
                    string reply = answer(c.Request, body);
                    byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "");
                    if (reply == null) c.Response.StatusCode = 404;
                    c.Response.ContentType = "text/xml; charset=utf-8";
                    c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    c.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() { listener.Close(); }

        /// <summary>
        /// Binding port 0 makes the OS choose an unused loopback port, which is read and then
        /// freed. Nothing holds it afterwards, so another process could take it first.
        /// </summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
