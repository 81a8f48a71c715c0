/*
 * Runs a loopback HTTP server for tests. Serve builds an RSS 2.0 document with one channel and one
 * item per given title, and stores it in Feeds under a path. Each request is answered from Feeds
 * by its path without the leading slash, or with 404 and a short text. Feeds is shared between the
 * test thread and the listener callback, so both lock it, and a test that holds the lock delays
 * every answer.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace RSSFeedReader.Data.Tests
{
    /// <summary>Serves RSS documents on loopback; Feeds maps a path to its document.</summary>
    public sealed class FeedServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public readonly Dictionary<string, string> Feeds = new Dictionary<string, string>();
        public string BaseUrl { get; private set; }

        public FeedServer()
        {
            // Binding to port 0 lets the OS pick a free port; the probe is stopped so HttpListener
            // can claim that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BaseUrl = string.Format("http://localhost:{0}/", ((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            // Only one request is awaited at a time; OnRequest starts the next wait.
            _listener.BeginGetContext(OnRequest, null);
        }

        public string Serve(string path, string title, params string[] items)
        {
            // Titles and items go into the XML unescaped. For example, Serve("a", "A") stores the
            // document under key "a" and returns BaseUrl + "a".
            var rss = new StringBuilder("<rss version=\"2.0\"><channel><title>" + title + "</title><description>About " + title +
                "</description><link>http://example.org/" + path + "</link>");
            foreach (var item in items)
                rss.Append("<item><title>" + item + "</title><description>Text of " + item + "</description><link>http://example.org/" +
                    path + "/" + item + "</link><pubDate>Mon, 01 Jun 2026 10:00:00 GMT</pubDate></item>");
            lock (Feeds)
                Feeds[path] = rss.Append("</channel></rss>").ToString();
            return BaseUrl + path;
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                // The next wait starts before this request is answered. EndGetContext throws once
                // the listener is closed, which ends the chain.
                _listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return;
            }
            string body;
            lock (Feeds)
                Feeds.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out body);
            if (body == null)
                context.Response.StatusCode = 404;
            var bytes = Encoding.UTF8.GetBytes(body ?? "not found");
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
