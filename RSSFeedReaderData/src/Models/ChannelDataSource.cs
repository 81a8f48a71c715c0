/*
 * Holds the tree of feeds and folders as one shared instance, loaded from feeds.xml on first use
 * and written back after every change. ReadFeed downloads and parses feeds on BackgroundWorker
 * threads. The completion handlers then insert the channel or replace its posts, save, and raise
 * ChannelAdded or ChannelSynchronised with the result or the error. Folder creation, moves and
 * removal run synchronously: they edit child lists under a lock on the top-level list, save, then
 * raise their events.
 */
namespace RSSFeedReader.Data.Models
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using RSSFeedReader.Data.Utilities;
    using RSSFeedReader.Resources;

    /// <summary>
    /// The channels and folders of the reader: downloads feeds, keeps the tree and saves it
    /// as XML under <see cref="ApplicationDataLocation"/>.
    /// </summary>
    public class ChannelDataSource
    {
        private const string DataFileName = "feeds.xml";

        private static ChannelDataSource instance;

        /// <summary>
        /// The top-level list, also used as the lock for every edit of the tree and for Save.
        /// </summary>
        private readonly List<Channel> _channels;

        private readonly NetworkConnection _networkConnection = new NetworkConnection();

        public event EventHandler<ChannelAddedEventArgs> ChannelAdded;
        public event EventHandler<ChannelSynchronisedEventArgs> ChannelSynchronised;
        public event EventHandler<ChannelRemovedEventArgs> ChannelRemoved;
        public event EventHandler<ChannelFolderAddedEventArgs> ChannelFolderAdded;
        public event EventHandler<ChannelMovedToFolderEventArgs> ChannelMovedToFolder;
        public event EventHandler<ChannelMovedEventArgs> ChannelMoved;

        private ChannelDataSource()
        {
            // RSSFEEDREADER_DATA, when set, points the data folder elsewhere.
            ApplicationDataLocation = Environment.GetEnvironmentVariable("RSSFEEDREADER_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RSS Feed Reader");
            RefreshPeriod = 30;
            // A missing data file gives an empty tree; a file that fails to deserialize throws out
            // of the constructor, and so out of Instance.
            _channels = Load() ?? new List<Channel>();
        }

        public static ChannelDataSource Instance
        {
            get { return instance ?? (instance = new ChannelDataSource()); }
        }

        /// <summary>The top-level channels and folders.</summary>
        public List<Channel> Channels
        {
            get { return _channels; }
        }

        /// <summary>Minutes between two synchronisations of all channels.</summary>
        public int RefreshPeriod { get; set; }

        public string ApplicationDataLocation { get; private set; }

        public bool IsNetworkAvailable
        {
            get { return _networkConnection.IsAvailable; }
        }

        public void AddChannel(string url)
        {
            AddChannel(url, null);
        }

        /// <summary>Downloads the feed in the background and adds it under the parent folder (null for the root).</summary>
        public void AddChannel(string url, Channel parent)
        {
            var worker = new BackgroundWorker();
            // LoadChannel runs on a worker thread; any download or parse failure there arrives as
            // e.Error.
            worker.DoWork += (s, e) => e.Result = LoadChannel(url, parent);
            worker.RunWorkerCompleted += (s, e) =>
            {
                // On failure nothing is added or saved, and ChannelAdded reports the error with
                // the address.
                if (e.Error != null)
                {
                    OnChannelAdded(new ChannelAddedEventArgs(e.Error, false, url));
                    return;
                }
                var channel = (Channel)e.Result;
                lock (_channels)
                    (parent == null ? _channels : parent.Children).Add(channel);
                // Save runs before ChannelAdded, so handlers see the channel already written.
                Save();
                OnChannelAdded(new ChannelAddedEventArgs(channel, url));
                // The trees add every new feed at the top level; this moves it into its folder there.
                if (parent != null && ChannelMovedToFolder != null)
                    ChannelMovedToFolder(this, new ChannelMovedToFolderEventArgs(channel, parent));
            };
            worker.RunWorkerAsync();
        }

        public Channel AddNewFolder(string title)
        {
            return AddNewFolder(title, null);
        }

        public Channel AddNewFolder(string title, Channel parent)
        {
            // A folder gets a fresh id and no description, link, image or address; the constructor
            // taking a parent is used inside a folder.
            var folder = parent == null ? new Channel(Guid.NewGuid(), title, null, null, null, null)
                                        : new Channel(Guid.NewGuid(), parent, title, null, null, null, null);
            folder.ChannelType = ChannelType.Folder;
            lock (_channels)
                (parent == null ? _channels : parent.Children).Add(folder);
            Save();
            if (ChannelFolderAdded != null)
                ChannelFolderAdded(this, new ChannelFolderAddedEventArgs(parent, folder));
            return folder;
        }

        /// <summary>
        /// Moves a channel into a folder; Guid.Empty moves it to the root. A folder is not moved into
        /// itself or its subfolders, nor a top-level channel to the root.
        /// </summary>
        public void MoveToFolder(Guid channelId, Guid folderId)
        {
            var channel = FindChannelById(channelId);
            var folder = folderId == Guid.Empty ? null : FindChannelById(folderId);
            // The arguments are swapped on purpose: this asks whether the target lies in the moved
            // channel's subtree. For example, moving folder A into its subfolder B is dropped
            // because B is among A's descendants.
            if (IsInside(folder, channel) || (folder == null && channel.ParentID == Guid.Empty))
                return;
            lock (_channels)
            {
                // Detach must run while ParentID still names the old parent, because SiblingsOf
                // finds the list to remove from through it.
                Detach(channel);
                channel.ParentID = folder == null ? Guid.Empty : folder.ChannelID;
                (folder == null ? _channels : folder.Children).Add(channel);
            }
            Save();
            if (ChannelMovedToFolder != null)
                ChannelMovedToFolder(this, new ChannelMovedToFolderEventArgs(channel, folder));
        }

        /// <summary>
        /// Moves a channel to the place of another, where the trees put it; Guid.Empty moves it to the
        /// end of the root. A folder is not moved into its own subtree, nor a top-level channel to the root.
        /// </summary>
        public void MoveChannel(Guid channelId, Guid moveToId)
        {
            var channel = FindChannelById(channelId);
            var moveTo = moveToId == Guid.Empty ? null : FindChannelById(moveToId);
            if (channel == null || IsInside(moveTo, channel) || (moveTo == null && channel.ParentID == Guid.Empty))
                return;
            lock (_channels)
            {
                // A last target gets the channel after it and a first one before it. Otherwise, within
                // one list the channel takes the target's place, so moving down lands after it; between
                // lists it lands before the target from folder to folder, else after it.
                var list = moveTo == null ? null : SiblingsOf(moveTo);
                // Example: in root list [A, B, C], moving A onto C gives index 0 < 2, so after is
                // true and the result is [B, C, A]; moving C onto A gives after false and [C, A,
                // B].
                var after = list != null && (list == SiblingsOf(channel)
                    ? list.IndexOf(channel) < list.IndexOf(moveTo)
                    : moveTo.Equals(list.Last()) || (!moveTo.Equals(list.First())
                        && (channel.ParentID == Guid.Empty || moveTo.ParentID == Guid.Empty)));
                // after is computed before Detach because removing the channel shifts the indices
                // it compares; the insert index is then read from the shortened list.
                Detach(channel);
                if (moveTo == null)
                {
                    channel.ParentID = Guid.Empty;
                    _channels.Add(channel);
                }
                else
                {
                    // The channel takes the target's parent, so moving onto a channel inside a
                    // folder also moves it into that folder.
                    channel.ParentID = moveTo.ParentID;
                    list.Insert(list.IndexOf(moveTo) + (after ? 1 : 0), channel);
                }
            }
            Save();
            if (ChannelMoved != null)
                ChannelMoved(this, new ChannelMovedEventArgs(channel, moveTo));
        }

        public Channel FindChannelById(Guid id)
        {
            // All walks the whole tree depth-first, so ids inside folders are found too; an
            // unknown id gives null.
            return All(_channels).FirstOrDefault(channel => channel.ChannelID == id);
        }

        public void RemoveChannel(Guid id)
        {
            var channel = FindChannelById(id);
            if (channel == null)
                return;
            lock (_channels)
                Detach(channel);
            Save();
            if (ChannelRemoved != null)
                ChannelRemoved(this, new ChannelRemovedEventArgs(channel));
        }

        public void RemoveAllChannels()
        {
            lock (_channels)
                _channels.Clear();
            Save();
        }

        /// <summary>Downloads the posts of a feed again in the background.</summary>
        public void SyncChannel(Guid id)
        {
            var channel = FindChannelById(id);
            // Folders and unknown ids are skipped, which lets SyncAllChannels pass every node of
            // the tree.
            if (channel == null || channel.ChannelType != ChannelType.Feed)
                return;
            var worker = new BackgroundWorker();
            // Only the new posts are kept; the title, link and other channel details stay as first
            // downloaded.
            worker.DoWork += (s, e) => e.Result = ReadFeed(channel.Url).Posts;
            worker.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error != null)
                {
                    // The error is wrapped with the feed's address and id, and the old posts stay
                    // in place.
                    var error = new FeedSynchroniseException(e.Error.Message, channel.Url, channel.ChannelID, e.Error);
                    OnChannelSynchronised(new ChannelSynchronisedEventArgs(error, false, channel));
                    return;
                }
                // Posts are replaced, not merged, so posts that have left the feed disappear.
                channel.Posts = (List<Post>)e.Result;
                Save();
                OnChannelSynchronised(new ChannelSynchronisedEventArgs(channel, channel));
            };
            worker.RunWorkerAsync();
        }

        public void SyncAllChannels()
        {
            // ToList copies the tree first; each call starts its own worker, so downloads can run
            // at the same time and finish in any order.
            All(_channels).ToList().ForEach(channel => SyncChannel(channel.ChannelID));
        }

        /// <summary>An absolute address; a local file must exist.</summary>
        public bool IsValidUrl(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                return false;
            // Example: a file address is valid only if that file exists, while an http address is
            // accepted without any network check.
            return !uri.IsFile || File.Exists(uri.LocalPath);
        }

        public bool ContainsChannel(string url)
        {
            // Folders are ignored, and addresses must match exactly, letter case included.
            return All(_channels).Any(channel => channel.ChannelType == ChannelType.Feed && channel.Url == url);
        }

        private void OnChannelAdded(ChannelAddedEventArgs e)
        {
            if (ChannelAdded != null)
                ChannelAdded(this, e);
        }

        private void OnChannelSynchronised(ChannelSynchronisedEventArgs e)
        {
            if (ChannelSynchronised != null)
                ChannelSynchronised(this, e);
        }

        private static IEnumerable<Channel> All(IEnumerable<Channel> channels)
        {
            // Each level is copied with ToList before yielding, so a change to a list already
            // copied does not make the enumeration throw.
            foreach (var channel in channels.ToList())
            {
                yield return channel;
                foreach (var child in All(channel.Children))
                    yield return child;
            }
        }

        /// <summary>Whether the channel is the folder itself or lies in its subtree.</summary>
        private static bool IsInside(Channel channel, Channel folder)
        {
            // Example: for folder F holding G, IsInside(G, F) is true through F's descendants and
            // IsInside(F, F) through Equals; a null channel makes both tests false.
            return folder.Equals(channel) || All(folder.Children).Contains(channel);
        }

        private List<Channel> SiblingsOf(Channel channel)
        {
            // A ParentID of Guid.Empty, or one naming no existing channel, resolves to the
            // top-level list.
            var parent = channel.ParentID == Guid.Empty ? null : FindChannelById(channel.ParentID);
            return parent == null ? _channels : parent.Children;
        }

        private void Detach(Channel channel)
        {
            // Only the list named by ParentID is searched, so a channel whose ParentID and actual
            // place disagree is not removed.
            SiblingsOf(channel).Remove(channel);
        }

        private static Channel LoadChannel(string url, Channel parent)
        {
            var feed = ReadFeed(url);
            // The channel from ReadFeed carries Guid.Empty and is used only for its values; the
            // stored channel gets a fresh id.
            var channel = parent == null
                ? new Channel(Guid.NewGuid(), feed.Title, feed.Description, feed.Link, feed.ImageUrl, url)
                : new Channel(Guid.NewGuid(), parent, feed.Title, feed.Description, feed.Link, feed.ImageUrl, url);
            channel.Posts = feed.Posts;
            return channel;
        }

        /// <summary>Reads an RSS document into a channel holding its posts.</summary>
        private static Channel ReadFeed(string url)
        {
            try
            {
                XElement rss;
                using (var reader = XmlReader.Create(url, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                    rss = XElement.Load(reader);
                var channel = rss.Descendants("channel").First();
                var image = channel.Element("image");
                var feed = new Channel(Guid.Empty, (string)channel.Element("title"), (string)channel.Element("description"),
                    (string)channel.Element("link"), image == null ? null : (string)image.Element("url"), url);
                // A missing pubDate becomes an empty string, while a missing title, description or
                // link stays null.
                feed.Posts = rss.Descendants("item").Select(item => new Post((string)item.Element("title"),
                    (string)item.Element("description"), (string)item.Element("link"), (string)item.Element("pubDate") ?? string.Empty)).ToList();
                return feed;
            }
            catch (XmlException ex)
            {
                // XML parse errors get their own message; every other failure, such as a missing
                // channel element or a network error, gets the general one. Both carry the
                // address.
                throw new FeedLoadException(Strings.ChannelDataSource_XmlException, url, ex);
            }
            catch (Exception ex)
            {
                throw new FeedLoadException(Strings.ChannelDataSource_FeedLoadExceptionMessage, url, ex);
            }
        }

        private List<Channel> Load()
        {
            var file = Path.Combine(ApplicationDataLocation, DataFileName);
            if (!File.Exists(file))
                return null;
            using (var stream = File.OpenRead(file))
                return (List<Channel>)new XmlSerializer(typeof(List<Channel>)).Deserialize(stream);
        }

        private void Save()
        {
            Directory.CreateDirectory(ApplicationDataLocation);
            // Saving holds the same lock as the edits, so a worker's completion and an edit cannot
            // interleave while the list is written; File.Create truncates the old file first.
            lock (_channels)
                using (var stream = File.Create(Path.Combine(ApplicationDataLocation, DataFileName)))
                    new XmlSerializer(typeof(List<Channel>)).Serialize(stream, _channels);
        }
    }
}
