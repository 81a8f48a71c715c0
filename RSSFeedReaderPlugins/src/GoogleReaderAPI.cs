namespace RSSFeedReader.Plugins
{
    using System;
    using System.Net;
    using System.Threading.Tasks;
    using System.Web;

    /// <summary>
    /// Encapsulate the Google Reader web API.
    /// </summary>
    public class GoogleReaderAPI
    {
        /// <summary>The email address of the account to use</summary>
        public string Email { get; private set; }
        /// <summary>The password of the account to use</summary>
        public string Password { get; private set; }
        /// <summary>A session token</summary>
        public string SID { get; private set; }
        /// <summary>Another session token</summary>
        public string LSID { get; private set; }
        /// <summary>Authentication key</summary>
        public string Auth { get; private set; }

        /// <summary>
        /// Create a new instance of the Google Reader API class.
        /// </summary>
        /// <param name="email">The email address of the account to use.</param>
        /// <param name="password">The password of the account to use.</param>
        public GoogleReaderAPI(string email, string password)
        {
            this.Email = email;
            this.Password = password;
        }

        /// <summary>
        /// Connect to Google Reader service.
        /// </summary>
        public async Task Connect()
        {
            // Email and password are URL-encoded so characters like '&' or '+' do not split or
            // alter the query string. READER_CLIENTLOGIN_URL, when set, points the sign-in at another server.
            var address = Environment.GetEnvironmentVariable("READER_CLIENTLOGIN_URL") ?? "https://www.google.com/accounts/ClientLogin";
            var uri = string.Format("{0}?service=reader&Email={1}&Passwd={2}", address,
                HttpUtility.UrlEncode(this.Email), HttpUtility.UrlEncode(this.Password));

            using var request = new WebClient();
            var response = await request.DownloadStringTaskAsync(uri);

            string[] tokens = response.Split('\n');
            // The reply is read as lines "SID=...", "LSID=...", "Auth=..." in that order; the
            // substring offsets skip each "name=" prefix, so a reply with fewer than three lines
            // throws here.
            this.SID = tokens[0].Substring(4);
            this.LSID = tokens[1].Substring(5);
            this.Auth = tokens[2].Substring(5);
        }

        /// <summary>
        /// Get a list of RSS feeds that the user subscribed to.
        /// </summary>
        /// <returns>The text "done" after a short delay.</returns>
        public async Task<string> GetFeedsList()
        {
            // TaskEx.Delay is the Async CTP's delay; the call waits one second before answering.
            await TaskEx.Delay(1000);

            return "done";
        }
    }
}
