/*
 * Tests the ChannelDataSource singleton against a FeedServer: adding and syncing feeds, building
 * and rearranging folders, removing, OPML export and import, and refusing bad addresses. The
 * source is shared, so each test begins with RemoveAllChannels. The data folder is set once for
 * the test assembly through an environment variable. Add and the event waits turn the asynchronous
 * operations into blocking calls, and Saved reads the stored list back from disk so the checks see
 * what was written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using RSSFeedReader.Data.Models;
using RSSFeedReader.Data.Utilities;

namespace RSSFeedReader.Data.Tests
{
    [TestClass]
    public class ChannelDataSourceTests
    {
        private static FeedServer _server;
        private static string _dataFolder;
        /// <summary>
        /// Every test uses this one instance, so its state carries from test to test unless Clear
        /// removes it.
        /// </summary>
        private static ChannelDataSource Source { get { return ChannelDataSource.Instance; } }

        [AssemblyInitialize]
        public static void Start(TestContext context)
        {
            // The path is unique for each run. Stop deletes it with everything saved in it.
            _dataFolder = Path.Combine(Path.GetTempPath(), "rssreader-tests-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("RSSFEEDREADER_DATA", _dataFolder);
            _server = new FeedServer();
        }

        [AssemblyCleanup]
        public static void Stop()
        {
            _server.Dispose();
            Directory.Delete(_dataFolder, true);
        }

        [TestInitialize]
        public void Clear()
        {
            // Runs before every test, so each test starts with no channels, whatever the previous
            // one left.
            Source.RemoveAllChannels();
        }

        /// <summary>Adds a feed and waits for the data source to answer.</summary>
        public static ChannelAddedEventArgs Add(string url, Channel parent = null)
        {
            ChannelAddedEventArgs added = null;
            var done = new ManualResetEventSlim();
            // A named delegate, so exactly this handler can be detached after the wait and
            // handlers do not pile up on the shared singleton.
            EventHandler<ChannelAddedEventArgs> handler = (s, e) => { added = e; done.Set(); };
            Source.ChannelAdded += handler;
            Source.AddChannel(url, parent);
            // The event comes for failures too, carrying Error, so Add also returns for bad
            // addresses, as BadAddressesAreRefused relies on.
            Assert.IsTrue(done.Wait(10000));
            Source.ChannelAdded -= handler;
            return added;
        }

        /// <summary>
        /// Deserializes feeds.xml straight from the data folder with XmlSerializer.
        /// </summary>
        private static List<Channel> Saved()
        {
            using (var stream = File.OpenRead(Path.Combine(_dataFolder, "feeds.xml")))
                return (List<Channel>)new XmlSerializer(typeof(List<Channel>)).Deserialize(stream);
        }

        [TestMethod]
        public void AddChannelDownloadsTheFeedAndSavesIt()
        {
            var added = Add(_server.Serve("news", "News", "first", "second"));

            Assert.IsNull(added.Error);
            Assert.AreEqual("News", added.NewChannel.Title);
            CollectionAssert.AreEqual(new[] { "first", "second" }, added.NewChannel.Posts.Select(p => p.Title).ToList());
            Assert.IsTrue(Source.ContainsChannel(_server.BaseUrl + "news"));
            var saved = Saved().Single();
            // The saved copy must keep the channel's ID and both of its posts.
            Assert.AreEqual(added.NewChannel.ChannelID, saved.ChannelID);
            Assert.AreEqual(2, saved.Posts.Count);
        }

        [TestMethod]
        public void SyncChannelReadsTheChangedFeed()
        {
            var channel = Add(_server.Serve("daily", "Daily", "old")).NewChannel;
            // The same path is served again with an extra first item, to show that SyncChannel
            // fetches the feed anew.
            _server.Serve("daily", "Daily", "new", "old");

            ChannelSynchronisedEventArgs synced = null;
            var done = new ManualResetEventSlim();
            Source.ChannelSynchronised += (s, e) => { synced = e; done.Set(); };
            Source.SyncChannel(channel.ChannelID);
            Assert.IsTrue(done.Wait(10000));

            Assert.IsNull(synced.Error);
            CollectionAssert.AreEqual(new[] { "new", "old" }, Source.FindChannelById(channel.ChannelID).Posts.Select(p => p.Title).ToList());

            // Once the feed is gone, a sync must report a FeedSynchroniseException that carries
            // the channel's ID.
            _server.Feeds.Remove("daily");
            done.Reset();
            Source.SyncChannel(channel.ChannelID);
            Assert.IsTrue(done.Wait(10000));
            Assert.IsInstanceOfType(synced.Error, typeof(FeedSynchroniseException));
            Assert.AreEqual(channel.ChannelID, ((FeedSynchroniseException)synced.Error).ChannelID);
        }

        [TestMethod]
        public void FoldersHoldMovedChannels()
        {
            var first = Add(_server.Serve("one", "One")).NewChannel;
            var second = Add(_server.Serve("two", "Two")).NewChannel;
            var folder = Source.AddNewFolder("Folder");
            Assert.AreEqual(ChannelType.Folder, folder.ChannelType);

            // Moving a feed into a folder takes it out of the top level and sets its ParentID to
            // the folder.
            Source.MoveToFolder(first.ChannelID, folder.ChannelID);
            CollectionAssert.AreEqual(new[] { second, folder }, Source.Channels);
            Assert.AreEqual(folder.ChannelID, first.ParentID);

            // Moving a feed onto a channel inside a folder puts it after that channel, giving
            // first then second, and gives it the folder as parent.
            Source.MoveChannel(second.ChannelID, first.ChannelID);
            CollectionAssert.AreEqual(new[] { first, second }, folder.Children);
            Assert.AreEqual(folder.ChannelID, second.ParentID);

            // Guid.Empty as the target means the top level. The feed goes to the end, after the
            // folder.
            Source.MoveChannel(first.ChannelID, Guid.Empty);
            CollectionAssert.AreEqual(new[] { folder, first }, Source.Channels);
            Assert.AreEqual(Guid.Empty, first.ParentID);
            // The file holds two top-level entries, and the folder's only saved child is second,
            // so the saved tree matches the moves.
            Assert.AreEqual(2, Saved().Count);
            Assert.AreEqual(second.ChannelID, Saved()[0].Children.Single().ChannelID);

            // A feed dragged from a folder onto a middle top-level target lands after it, as the tree puts it.
            var last = Add(_server.Serve("three", "Three")).NewChannel;
            Source.MoveChannel(second.ChannelID, first.ChannelID);
            CollectionAssert.AreEqual(new[] { folder, first, second, last }, Source.Channels);
        }

        [TestMethod]
        public void MovesThatWouldLoseAFolderOrChangeNothingAreRefused()
        {
            var folder = Source.AddNewFolder("Folder");
            var sub = Source.AddNewFolder("Sub", folder);
            // These handlers fail the test if any move is reported. The finally block detaches
            // them so they cannot fire in later tests on the shared source.
            EventHandler<ChannelMovedEventArgs> moved = (s, e) => Assert.Fail("moved");
            EventHandler<ChannelMovedToFolderEventArgs> movedToFolder = (s, e) => Assert.Fail("moved to folder");
            Source.ChannelMoved += moved;
            Source.ChannelMovedToFolder += movedToFolder;
            try
            {
                // Each call must change nothing and raise no event. The cases are: a folder into
                // its own subfolder, into itself, or onto its subfolder, and a top-level folder
                // moved to the top level, where it already is.
                Source.MoveToFolder(folder.ChannelID, sub.ChannelID);
                Source.MoveToFolder(folder.ChannelID, folder.ChannelID);
                Source.MoveChannel(folder.ChannelID, sub.ChannelID);
                Source.MoveToFolder(folder.ChannelID, Guid.Empty);
                Source.MoveChannel(folder.ChannelID, Guid.Empty);
            }
            finally
            {
                Source.ChannelMoved -= moved;
                Source.ChannelMovedToFolder -= movedToFolder;
            }
            // Afterwards the tree must be exactly as it was built.
            Assert.AreEqual(folder, Source.Channels.Single());
            Assert.AreEqual(sub, folder.Children.Single());
        }

        [TestMethod]
        public void RemoveChannelAndRemoveAll()
        {
            var folder = Source.AddNewFolder("Folder");
            var kept = Add(_server.Serve("kept", "Kept")).NewChannel;
            var removed = Add(_server.Serve("gone", "Gone"), folder).NewChannel;

            Channel old = null;
            Source.ChannelRemoved += (s, e) => old = e.OldChannel;
            Source.RemoveChannel(removed.ChannelID);
            Assert.AreEqual(removed, old);
            // Removing a feed from inside a folder also takes it out of the folder's Children, and
            // FindChannelById must no longer find it, while other channels stay findable.
            Assert.AreEqual(0, folder.Children.Count);
            Assert.IsNull(Source.FindChannelById(removed.ChannelID));
            Assert.IsNotNull(Source.FindChannelById(kept.ChannelID));

            Source.RemoveAllChannels();
            Assert.AreEqual(0, Source.Channels.Count);
            // RemoveAllChannels must also rewrite the saved file as an empty list.
            Assert.AreEqual(0, Saved().Count);
        }

        [TestMethod]
        public void ExportThenImportKeepsFoldersAndFeeds()
        {
            var folder = Source.AddNewFolder("Folder");
            // Builds Folder containing Inner, which holds Nested, followed by After. There is also
            // a top-level feed and an empty top-level folder, so the export covers nesting, order
            // within a folder, and empty folders.
            var inner = Source.AddNewFolder("Inner", folder);
            Add(_server.Serve("top", "Top"));
            Add(_server.Serve("nested", "Nested"), inner);
            Add(_server.Serve("after", "After"), folder);
            Source.AddNewFolder("Empty");
            var file = Path.Combine(_dataFolder, "export.opml");
            ImportExport.Export(file);
            Source.RemoveAllChannels();

            // Import adds the feeds again asynchronously. The countdown waits for three
            // ChannelAdded events, one per feed.
            var added = new CountdownEvent(3);
            EventHandler<ChannelAddedEventArgs> handler = (s, e) => added.Signal();
            Source.ChannelAdded += handler;
            ImportExport.Import(file);
            Assert.IsTrue(added.Wait(10000));
            Source.ChannelAdded -= handler;

            // The imported channels are new objects, so they are found by title and type, not
            // compared with the exported ones.
            var folderImported = Source.Channels.Single(c => c.Title == "Folder");
            Assert.AreEqual("Top", Source.Channels.Single(c => c.ChannelType == ChannelType.Feed).Title);
            var innerImported = folderImported.Children.Single(c => c.ChannelType == ChannelType.Folder);
            Assert.AreEqual("After", folderImported.Children.Single(c => c.ChannelType == ChannelType.Feed).Title);
            Assert.AreEqual("Nested", innerImported.Children.Single().Title);
            // The empty folder must come back with no children.
            Assert.AreEqual(0, Source.Channels.Single(c => c.Title == "Empty").Children.Count);
        }

        [TestMethod]
        public void ImportOfAFileThatIsNoOpmlFails()
        {
            var file = Path.Combine(_dataFolder, "empty.opml");
            // Well-formed XML with an empty body. The import must throw an ImportExportException
            // that names the file and wraps another ImportExportException.
            File.WriteAllText(file, "<opml><body/></opml>");
            var error = Assert.ThrowsException<ImportExportException>(() => ImportExport.Import(file));
            Assert.AreEqual(file, error.File);
            Assert.IsInstanceOfType(error.InnerException, typeof(ImportExportException));
        }

        [TestMethod]
        public void BadAddressesAreRefused()
        {
            // Text that is no URL and a file address that does not exist are rejected. A path on
            // the server's address is accepted even though it is not served.
            Assert.IsFalse(Source.IsValidUrl("not a url"));
            Assert.IsFalse(Source.IsValidUrl("file:///no/such/feed.xml"));
            Assert.IsTrue(Source.IsValidUrl(_server.BaseUrl + "any"));

            // An unserved path must yield a FeedLoadException whose ChannelUrl is that address,
            // and must leave no channel.
            var missing = Add(_server.BaseUrl + "missing");
            Assert.IsInstanceOfType(missing.Error, typeof(FeedLoadException));
            Assert.AreEqual(_server.BaseUrl + "missing", ((FeedLoadException)missing.Error).ChannelUrl);
            Assert.IsFalse(Source.ContainsChannel(_server.BaseUrl + "missing"));

            // An unclosed document cannot be parsed. That failure must also surface as
            // FeedLoadException, with nothing added.
            _server.Feeds["broken"] = "<rss><channel>";
            Assert.IsInstanceOfType(Add(_server.BaseUrl + "broken").Error, typeof(FeedLoadException));
            Assert.AreEqual(0, Source.Channels.Count);
        }
    }
}
