/*
 * Keeps one shared set of feed channels and read-post links, saves them as XML in the local
 * application data folder, and fetches feed contents in the background. The first read of Instance
 * builds that set. It deserializes the saved file, or uses the built-in default channels when the
 * file is absent or unreadable, and then starts a background post load for every channel. Adding,
 * syncing and initial loading each run on their own BackgroundWorker: the worker parses the feed,
 * and the completion handler updates the shared list and raises ChannelLoaded, ChannelSynchronised
 * or FeedLoadException. Nothing reaches disk until Save is called.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Diagnostics;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Text;
using RSSFeedReader.Resources;
using System.Web;
using System.Text.RegularExpressions;
using System.Linq;

namespace RSSFeedReader.Models
{
    [Serializable]
    public class ChannelDataSource
    {
        #region private fields

        /// <summary>
        /// Built on demand by the Channels getter. Save skips writing while it is still null, and
        /// the instance methods use the field directly.
        /// </summary>
        private List<Channel> _channels;
        /// <summary>
        /// Links of posts marked as read. IsPostUrlRead checks each parsed item's link against this
        /// list to set IsRead, so read marks survive a reload only through it. As a public list
        /// property it is saved along with Channels.
        /// </summary>
        private List<string> _readPostsUrls;

        private static string DataFileName = "feeds.xml";
        private static string ApplicationFolderName = "GARMEREX Systems";
        private static string AppDataFolderName = "RSS Feed Reader";
        /// <summary>
        /// Static initializers run in textual order, so the two folder names above are already set
        /// when this path is combined. The data file sits under the local application data folder
        /// and these two subfolders.
        /// </summary>
        private static string AppDataSaveLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Path.Combine(ApplicationFolderName, AppDataFolderName));

        /// <summary>
        /// Assigned by GetInstance itself as well as by the Instance getter.
        /// </summary>
        private static ChannelDataSource instance;
        #endregion

       
        #region Public events

        /// <summary>
        /// Raised from a worker's completion handler after a new channel is added or after a
        /// channel's first post load finishes.
        /// </summary>
        public event EventHandler<ChannelLoadedEventArgs> ChannelLoaded;
        /// <summary>
        /// Raised only when a sync started by SyncChannel or SyncAllChannels completes without
        /// error.
        /// </summary>
        public event EventHandler<ChannelLoadedEventArgs> ChannelSynchronised;
        /// <summary>
        /// Raised by RemoveChannel with the channel found for the url, which is null when nothing
        /// matched.
        /// </summary>
        public event EventHandler<ChannelRemovedEventArgs> ChannelRemoved;
        /// <summary>
        /// Raised for a failed background load or sync, but only while a handler is subscribed;
        /// with none, the error is dropped.
        /// </summary>
        public event EventHandler<FeedLoadExceptionEventArgs> FeedLoadException;
     
        #endregion

        #region Public properties

        /// <summary>
        /// Created lazily on first read, with no locking. That first read also starts a background
        /// post load for every channel.
        /// </summary>
        public static ChannelDataSource Instance
        {
            get
            {
                if (instance == null)
                    instance = GetInstance();

                return instance;

            }
        }

        /// <summary>
        /// The getter never returns null. XmlSerializer fills a read-only list property like this
        /// one by calling the getter and adding to it.
        /// </summary>
        public List<Channel> Channels
        {
            get { return _channels ?? (_channels = new List<Channel>()); }
        }

        public List<string> ReadPosts
        {
            get { return _readPostsUrls ?? (_readPostsUrls = new List<string>()); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Returns the channel instance of the data source
        /// </summary>
        private static ChannelDataSource GetInstance()
        {
            
            //If it is the first time we are loading the application there is no file, so we create some defaults
            if (!File.Exists(Path.Combine(AppDataSaveLocation, DataFileName)))
            {
                // First run: the defaults are used and each one gets a background post load. The
                // file is written only when Save runs later.
                instance = new ChannelDataSource();
                instance._channels = instance.LoadDefaultChannels();
                instance._channels.ForEach(channel => instance.LoadPostsAsync(channel));


            }
            else //Else we load our file
            {
                // Load returns null for any read or parse failure, so a corrupt file also falls
                // back to the defaults; the bad file stays until Save overwrites it.
                instance = Load();
                if (instance == null)
                {
                    instance = new ChannelDataSource();
                    instance._channels = instance.LoadDefaultChannels();
                }

                // Uses Channels rather than _channels so the list exists even if deserialization
                // left it unset.
                instance.Channels.ForEach(channel => instance.LoadPostsAsync(channel));
                
            }
            return instance;
        }

        /// <summary>
        /// Private, so instances come only from GetInstance or from the deserialization in Load.
        /// </summary>
        private ChannelDataSource()
        {

        }

        #endregion

        #region Instance methods

        /// <summary>
        /// Add a new or existing channel previously removed
        /// </summary>
        internal void AddChannel(string url)
        {
            // Returns at once. The channel is appended and ChannelLoaded raised only when the
            // background load completes, and no duplicate check is made here, so callers test
            // ContainsChannel first.
            LoadChannelAsync(url);
        }

        /// <summary>
        /// Saved the domain model to a file
        /// </summary>
        internal void Save()
        {
            // If the list was never created, the method returns without touching an existing file.
            if (_channels == null)
                return;
            
            //Make sure the directory exists
            Directory.CreateDirectory(AppDataSaveLocation);
            // Writes this instance's public Channels and ReadPosts lists. FileMode.Create replaces
            // the whole file on every save.
            var serializer = new XmlSerializer(typeof(ChannelDataSource));

            using (Stream fs = new FileStream(Path.Combine(AppDataSaveLocation, DataFileName),
                       FileMode.Create, FileAccess.Write, FileShare.None))
                serializer.Serialize(fs, this);
        }

        /// <summary>
        /// Checks if Integration channel collection contains a channel
        /// </summary>
        /// <param name="url">Url of the channel to check for</param>
        /// <returns>True if channel is in the collection</returns>
        internal Boolean ContainsChannel(string url)
        {
            // Exact string comparison. If two channels share the url, SingleOrDefault throws
            // InvalidOperationException instead of returning a value.
            var channel = _channels.SingleOrDefault(c => c.Url == url);
            return channel != null;
        }

        /// <summary>
        /// Check to see if url is the correct form and is accessible
        /// </summary>
        internal Boolean IsValidUrl(string url)
        {
            // Only the form of the address is checked, and no request is made. An absolute URI
            // passes unless it is a loopback URI whose LocalPath is not an existing file.
            Uri uriResult = null;
            if (Uri.TryCreate(url, UriKind.Absolute, out uriResult))
            {
                if (uriResult.IsLoopback && !File.Exists(uriResult.LocalPath))
                {
                    uriResult = null;
                }
            }
            return uriResult != null;
        }

        /// <summary>
        /// Removes a channel from the current collection
        /// </summary>
        internal void RemoveChannel(string url)
        {
            // When no channel matches, c is null and List.Remove finds nothing, yet ChannelRemoved
            // is still raised.
            var c = FindChannelByUrl(url);
            _channels.Remove(c);

            if (ChannelRemoved != null)
                ChannelRemoved(this, new ChannelRemovedEventArgs(c));
        }

        /// <summary>
        /// Clears the channel from the current collection
        /// </summary>
        internal void RemoveAllChannels()
        {
            // No ChannelRemoved events are raised for the cleared channels.
            _channels.Clear();
        }

        /// <summary>
        /// Syncs one channel
        /// </summary>
        internal void SyncChannel(string url)
        {
            // Starts a background reload of that channel's posts; ChannelSynchronised follows on
            // success.
            var c = FindChannelByUrl(url);
            SyncChannelAsync(c);
        }

        /// <summary>
        /// Syncs all channels
        /// </summary>
        internal void SyncAllChannels()
        {
            // Starts one worker per channel, all at once. Their completions, and so the
            // ChannelSynchronised events, arrive in no set order.
            _channels.ForEach((x) => SyncChannelAsync(x));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Load a DataSource from a file in a 'well-known' location
        /// </summary>
        private static ChannelDataSource Load()
        {
            // A missing file, a locked file or malformed XML all end in the catch below, which
            // logs the message and yields null.
            try
            {
                var serializer = new XmlSerializer(typeof(ChannelDataSource));
                using (Stream fs = new FileStream(Path.Combine(AppDataSaveLocation, DataFileName),
                    FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    ChannelDataSource ds = (ChannelDataSource)serializer.Deserialize(fs);
                    fs.Close();
                    return ds;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("Error serializing file!!\n{0}", ex.Message));
            }

            return null;
        }

        /// <summary>
        /// LoadChannel runs off the calling thread. BackgroundWorker raises the completion handler
        /// on the synchronization context captured here, which is the UI thread when started from
        /// it, so the list update and the events happen there.
        /// </summary>
        private void LoadChannelAsync(string url)
        {
            var bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(LoadChannelWorkerDoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(LoadChannelWorkerRunWorkerCompleted);
            bw.RunWorkerAsync(url);
        }

        private void LoadChannelWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            var url = e.Argument as string;
            e.Result = LoadChannel(url);

        }

        private void LoadChannelWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // LoadChannel wraps every failure in FeedLoadException, and this cast relies on that.
            if (e.Error != null)
            {
                if (FeedLoadException != null)
                {
                    var fe = e.Error as FeedLoadException;
                    FeedLoadException(this, new FeedLoadExceptionEventArgs(fe));
                    Debug.WriteLine(string.Format("Failed to load posts. Message: {0}", fe.StackTrace));
                }
            }
            else
            {
                // Reaching this branch means LoadChannel returned a channel, because a feed
                // without a channel element makes it throw. The channel is appended at the end of
                // the list.
                var channel = e.Result as Channel;
                _channels.Add(channel);

                if (ChannelLoaded != null)
                    ChannelLoaded(this, new ChannelLoadedEventArgs(channel, channel.Posts));
            }
        }

        /// <summary>
        /// Loads the selected channel
        /// </summary>
        private Channel LoadChannel(string url)
        {
            XElement feedXML = null;
            IEnumerable<Channel> channels = null;
            IEnumerable<Post> posts = null;
            Channel channel = null;
            try
            {
                
                // The whole feed is read from the url into memory, then rebuilt by StripNameSpaces
                // so that prefixed elements can be found by local name.
                using (var reader = XmlReader.Create(url, new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null }))
                    feedXML = XElement.Load(reader);
                feedXML = StripNameSpaces(feedXML);

                // Both queries are deferred and run only at FirstOrDefault and ToList below. A
                // missing title, description or link element then throws a NullReferenceException
                // from Value, which the general catch wraps.
                channels = from x in feedXML.Descendants("channel")
                    select new Channel(x.Element("title").Value,
                        x.Element("description").Value,
                        x.Element("link").Value,
                        GetChannelImage(x),
                        url);


                posts = from item in feedXML.Descendants("item")
                     select new Post(item.Element("title").Value,
                                        StripHtml(item.Element("description").Value),
                                        item.Element("link").Value,
                                        GetDate(item))
                                        {
                                            // The link is read a second time here to look up its
                                            // read state in ReadPosts.
                                            IsRead = IsPostUrlRead(item.Element("link").Value)
                                        };

                // Only the first channel element is kept, while the posts come from items anywhere
                // in the document. With no channel element, FirstOrDefault gives null and the next
                // line throws.
                channel = channels.FirstOrDefault();
                channel.Posts = posts.ToList();
            }
            catch (XmlException ex)
            {
                // Parse errors and all other failures differ only in their message text; both
                // carry the url and the original exception.
                throw new FeedLoadException(string.Format(Strings.ChannelDataSource_XmlException, url), url, ex);
            }
            catch (Exception ex)
            {
                throw new FeedLoadException(string.Format(Strings.ChannelDataSource_UnhandledException, url), url, ex);
            }

            return channel;
        }

        /// <summary>
        /// Gets the channel image url if it exists
        /// </summary>
        private string GetChannelImage(XElement item)
        {
            // Returns null when the channel has no image element or the image has no url child.
            if (item == null) throw new ArgumentNullException("item");

            var image = item.Element("image");
            if (image != null)
            {
                var url = image.Element("url");
                if (url != null)
                    return url.Value;
            }

            return null;
        }
        
        /// <summary>
        /// Same worker pattern as LoadChannelAsync, but it refreshes an existing channel instead of
        /// adding one.
        /// </summary>
        private void LoadPostsAsync(Channel channel)
        {
            var bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(LoadPostsWorkerDoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(LoadPostsWorkerRunWorkerCompleted);
            bw.RunWorkerAsync(channel);
        }

        private void LoadPostsWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            var channel = e.Argument as Channel;
            e.Result = LoadPosts(channel);

        }

        private void LoadPostsWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (FeedLoadException != null)
                {
                    var fe = e.Error as FeedLoadException;
                    FeedLoadException(this, new FeedLoadExceptionEventArgs(fe));
                    Debug.WriteLine(string.Format("Failed to load posts. Message: {0}", fe.StackTrace));
                }
            }
            else
            {
                var channel = e.Result as Channel;
                // The entry is found again by Url, so the posts land on whichever channel
                // currently holds that Url. A channel removed while it loaded is dropped.
                var index = _channels.IndexOf(FindChannelByUrl(channel.Url));
                if (index < 0)
                    return;
                // LoadPosts has already set Posts on the object it was given. This copy matters
                // when the list now holds a different object with the same Url.
                _channels[index].Posts = channel.Posts;
                

                // The event carries the worker's channel object, which can differ from the list
                // entry that received the posts.
                if (ChannelLoaded != null)
                    ChannelLoaded(this, new ChannelLoadedEventArgs(channel, channel.Posts));
            }
        }

        /// <summary>
        /// Uses the same worker path as LoadPostsAsync; only the completion handler differs,
        /// raising ChannelSynchronised instead of ChannelLoaded.
        /// </summary>
        private void SyncChannelAsync(Channel channelToSync)
        {
            var bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(SyncChannelsWorkerDoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SyncChannelsWorkerRunWorkerCompleted);
            bw.RunWorkerAsync(channelToSync);
        }

        private void SyncChannelsWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            var c = e.Argument as Channel;
            e.Result = LoadPosts(c);

        }

        private void SyncChannelsWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (FeedLoadException != null)
                {
                    var fe = e.Error as FeedLoadException;
                    FeedLoadException(this, new FeedLoadExceptionEventArgs(fe));
                    Debug.WriteLine(string.Format("Failed to load posts. Message: {0}", fe.StackTrace));
                }
            }
            else
            {
                var channel = e.Result as Channel;
                // A channel removed while it synced is dropped.
                var index = _channels.IndexOf(FindChannelByUrl(channel.Url));
                if (index < 0)
                    return;
                _channels[index].Posts = channel.Posts;


                if (ChannelSynchronised != null)
                    ChannelSynchronised(this, new ChannelLoadedEventArgs(channel, channel.Posts));
            }
        }

        /// <summary>
        /// Loads the feed's posts
        /// </summary>
        private Channel LoadPosts(Channel channel)
        {
            // Replaces the posts of the channel it is given, on the worker thread, and returns
            // that same object as the worker result.
            IEnumerable<Post> posts = null;
            XElement feedXML = null;
            try
            {

                using (var reader = XmlReader.Create(channel.Url, new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null }))
                    feedXML = XElement.Load(reader);
                feedXML = StripNameSpaces(feedXML);

                posts = from item in feedXML.Descendants("item")
                    select new Post(item.Element("title").Value,
                                    StripHtml(item.Element("description").Value),
                                    item.Element("link").Value,
                                    GetDate(item))
                    {
                        IsRead = IsPostUrlRead(item.Element("link").Value)
                    };

                channel.Posts = posts.ToList();
            }
            catch (XmlException ex)
            {
                throw new FeedLoadException(string.Format(Strings.ChannelDataSource_XmlException, channel.Url), channel.Url, ex);
            }
            catch (Exception ex)
            {
                throw new FeedLoadException(string.Format(Strings.ChannelDataSource_UnhandledException, channel.Url), channel.Url, ex);
            }

            return channel;
        }

        /// <summary>
        /// Checks to see if post has been read
        /// </summary>
        private bool IsPostUrlRead(string url)
        {
            return ReadPosts.Contains(url);
        }

        /// <summary>
        /// Gets the date for the post
        /// </summary>
        private string GetDate(XElement item)
        {
            // Prefers pubDate and falls back to date, which is the form dc:date takes after
            // StripNameSpaces. With neither, the post gets an empty string, and the text is never
            // parsed as a date.
            if (item == null) throw new ArgumentNullException("item");

            var date = item.Element("pubDate");
            if (date == null)
            {
                date = item.Element("date");

            }
            return date == null ? string.Empty : date.Value;
        }

        /// <summary>
        /// Removes the unused namespaces from the xml, for dc and slash
        /// </summary>
        private XElement StripNameSpaces(XElement xElement)
        {
            //This is messy, but it works.
            var xmlString = xElement.ToString();
            // The prefixes are removed from the whole serialized text, so dc:date becomes date,
            // but the same characters inside text content go too. Declarations such as xmlns:dc
            // survive because there the name is followed by = rather than a colon.
            xmlString = xmlString.Replace("dc:", "");
            xmlString = xmlString.Replace("slash:", "");
            // Two more fixed character sequences are removed everywhere before the text is parsed
            // back into a new element.
            xmlString = xmlString.Replace("â€“", "");
            xmlString = xmlString.Replace("â€¦", "");
            return XElement.Parse(xmlString);
        }

        /// <summary>
        /// Return a generic collection of default channels on the local machine.
        /// </summary>
        /// <returns>A generic collection of default channels</returns>
        private List<Channel> LoadDefaultChannels()
        {
            // Each default passes the feed address last, the slot LoadChannel fills with the
            // requested url, so the post loads started by GetInstance can fetch them.
            var channels = new List<Channel>();

            var winSuperSite = new Channel("Paul Thurrott's SuperSite for Windows", "Paul Thurrott's SuperSite for Windows provides continuous updates about these future Windows platform products and related technologies, while offering reviews and technology showcases, all designed to give you the information you need to decide which upcoming Windows version is for you.", "http://www.winsupersite.com/supersite.xml", "http://www.winsupersite.com/images/menu/sslogo_2007.gif", "http://www.winsupersite.com/supersite.xml");
            var codeProject = new Channel("The Code Project Latest Articles", "Latest Articles from The Code Project", "http://www.codeproject.com", "http://www.codeproject.com/images/codeproject100x30.gif", "http://www.codeproject.com/webservices/articlerss.aspx?cat=3");
            var trustedReviews = new Channel("TrustedReviews Site-wide Feed", "The UKs Premier Source for Technology News and Reviews", "http://www.trustedreviews.com/", "http://www.trustedreviews.com/images/global/TRLogo.gif", "http://feeds2.feedburner.com/TRV");

            channels.Add(winSuperSite);
            channels.Add(codeProject);
            channels.Add(trustedReviews);

            return channels;


        }

        /// <summary>
        /// Strips the tags out of the html text.
        /// </summary>
        private string StripHtml(string html)
        {
            try
            {
                // Null or empty input gives an empty string.
                if (string.IsNullOrEmpty(html))
                    return string.Empty;

                // Entities are decoded before tag removal. For example, &lt;p&gt; becomes <p> and
                // is then stripped.
                var decoded = HttpUtility.HtmlDecode(html);

                // Entities are decoded first, so each text node turns into markup that the regex
                // can strip.
                var text = new StringBuilder(Regex.Replace(decoded, "<[^>]*>", string.Empty));
                // Each Replace is a single pass: four spaces shrink only to two, and tabs and
                // newlines turned into spaces afterwards can form new pairs. For example, "a\t\tb"
                // ends as "a  b". Carriage returns are left as they are.
                text.Replace("  ", " ");
                text.Replace("\t", " ");
                text.Replace("\n", " ");
                // The result is at most 503 characters: the first 500 plus "...".
                if (text.ToString().Length > 500)
                    text = new StringBuilder(text.ToString().Substring(0, 500) + "...");
                               

                return text.ToString();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("Error!! Message: {0}", ex.Message));
                // On any failure the original, undecoded input is returned.
                return html;
            }

        }

        /// <summary>
        /// Finds a channel within the data source using the specified serializable url
        /// </summary>
        private Channel FindChannelByUrl(string url)
        {
            // Linear scan with exact, case-sensitive comparison, where the first match wins. When
            // nothing matches, it logs a debug message and returns null.
            foreach (var channel in _channels)
            {
                if (channel.Url.Equals(url))
                {
                    return channel;
                }
            }

            Debug.WriteLine(string.Format("No Channel with '{0}' url could be found, why?", url));
            return null;
        }


        #endregion
    }
}
