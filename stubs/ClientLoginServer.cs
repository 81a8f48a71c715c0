// Stand-in for the reader service's ClientLogin sign-in server, which cannot be had here.
// A loopback HTTP listener that answers "GET /accounts/ClientLogin?service=reader&Email=..&Passwd=.."
// with the lines SID=, LSID= and Auth=, computed from the email, and refuses (403) a request
// without Email or Passwd. Point the plug-in at it with the READER_CLIENTLOGIN_URL environment variable.
namespace Stubs
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Text;

    public sealed class ClientLoginServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>The address of the ClientLogin request, to set as READER_CLIENTLOGIN_URL.</summary>
        public string Url { get; private set; }

        public ClientLoginServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = string.Format("http://localhost:{0}/accounts/ClientLogin", port);
            _listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        /// <summary>The reply lines that the server gives for an email.</summary>
        public static string Reply(string email)
        {
            var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(email.ToLowerInvariant())));
            return string.Format("SID={0}\nLSID={1}\nAuth={2}\n", hash.Substring(0, 16), hash.Substring(16, 16), hash.Substring(32));
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return;
            }

            var email = context.Request.QueryString["Email"];
            var password = context.Request.QueryString["Passwd"];
            var body = "Error=BadAuthentication\n";
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                context.Response.StatusCode = 403;
            else
                body = Reply(email);

            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "text/plain";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
