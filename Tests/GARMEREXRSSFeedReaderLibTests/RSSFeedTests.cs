/*
 * Tests RSSFeed's download, reload, save/load and export/import against a FeedServer. An
 * environment variable points the library at a fresh temporary data folder for the test class.
 * DownLoad subscribes to the completion event, starts a download and blocks until the event fires,
 * so each test reads the results synchronously.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using GARMEREX.RSSFeedReaderLib;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using RSSFeedReader.Data.Tests;

namespace GARMEREX.RSSFeedReaderLib.Tests
{
    [TestClass]
    public class RSSFeedTests
    {
        private static FeedServer _server;
        private static string _dataFolder;

        [ClassInitialize]
        public static void Start(TestContext context)
        {
            // The folder gets a unique name for each run, so no earlier saved state is present.
            // Stop deletes it with everything in it.
            _dataFolder = Path.Combine(Path.GetTempPath(), "garmerex-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(_dataFolder);
            Environment.SetEnvironmentVariable("GARMEREX_RSSFEEDREADER_DATA", _dataFolder);
            _server = new FeedServer();
        }

        [ClassCleanup]
        public static void Stop()
        {
            _server.Dispose();
            Directory.Delete(_dataFolder, true);
        }

        /// <summary>
        /// Handlers are never detached, so when a feed is reused for a second DownLoad the earlier
        /// lambda fires too. It writes only its own captured variables, so this call's result is
        /// unaffected.
        /// </summary>
        private static DownLoadFeedCompletedEventArgs DownLoad(RSSFeed feed, string url)
        {
            DownLoadFeedCompletedEventArgs result = null;
            var done = new ManualResetEventSlim();
            feed.DownLoadFeedCompleted += e => { result = e; done.Set(); };
            feed.DownLoadFeed(RSSFeed.ConvertToUri(url));
            // After ten seconds the test fails instead of hanging when the event never comes.
            Assert.IsTrue(done.Wait(10000));
            return result;
        }

        [TestMethod]
        public void DownLoadFeedAddsTheChannelWithItsItems()
        {
            var feed = new RSSFeed();
            var url = _server.Serve("garmerex", "Garmerex", "one", "two");
            var e = DownLoad(feed, url);

            Assert.IsNull(e.Error);
            var channel = e.Channels.Single();
            Assert.AreEqual("Garmerex", channel.ChannelTitle);
            Assert.AreEqual("http://example.org/garmerex", channel.ChannelLink);
            CollectionAssert.AreEqual(new[] { "one", "two" }, channel.ItemFeeds.Select(i => i.Title).ToList());
            Assert.AreEqual("http://example.org/garmerex/two", channel.ItemFeeds[1].Link);
            // Membership is checked by the address string as served. An address that was never
            // added must not be found.
            Assert.IsTrue(feed.IsChannelFeedInCollection(url));
            Assert.IsFalse(feed.IsChannelFeedInCollection(_server.BaseUrl + "other"));

            // An address that Uri would normalise (a trailing slash) is found as the user typed it.
            var root = _server.Serve("", "Root").TrimEnd('/');
            DownLoad(feed, root);
            Assert.IsTrue(feed.IsChannelFeedInCollection(root));
        }

        [TestMethod]
        public void DownLoadChannelItemFeedsReadsTheItemsAgain()
        {
            var feed = new RSSFeed();
            // The first download serves one item. Serving the same path again with an extra first
            // item shows that DownLoadChannelItemFeeds fetches anew and does not reuse the stored
            // items.
            var channel = DownLoad(feed, _server.Serve("reload", "Reload", "old")).Channels.Single();
            _server.Serve("reload", "Reload", "new", "old");

            DownLoadItemFeedCompletedEventArgs result = null;
            var done = new ManualResetEventSlim();
            feed.DownLoadItemFeedCompleted += e => { result = e; done.Set(); };
            feed.DownLoadChannelItemFeeds(channel);
            Assert.IsTrue(done.Wait(10000));

            Assert.IsNull(result.Error);
            Assert.AreSame(channel, result.Channel);
            CollectionAssert.AreEqual(new[] { "new", "old" }, result.ItemFeeds.Select(i => i.Title).ToList());

            _server.Feeds.Remove("reload");
            // Reset, so the second Wait sees only the second completion. The same handler stays
            // attached and overwrites result.
            done.Reset();
            feed.DownLoadChannelItemFeeds(channel);
            Assert.IsTrue(done.Wait(10000));
            Assert.IsNotNull(result.Error);
            Assert.AreEqual(_server.BaseUrl + "reload", result.ChannelUri);
        }

        [TestMethod]
        public void SaveThenLoadKeepsTheChannelsWithoutPlaceholders()
        {
            var feed = new RSSFeed();
            var channel = DownLoad(feed, _server.Serve("saved", "Saved", "kept")).Channels.Single();
            // A placeholder item is put first before saving. After Load, CleanFeedItems with that
            // title must strip it, leaving only the downloaded item.
            channel.ItemFeeds.Insert(0, new ItemFeed("Reloading...", null, null));
            feed.Save();

            var loaded = new RSSFeed();
            loaded.Load();
            loaded.CleanFeedItems("Reloading...");
            Assert.AreEqual("Saved", loaded.Channels.Single().ChannelTitle);
            CollectionAssert.AreEqual(new[] { "kept" }, loaded.Channels.Single().ItemFeeds.Select(i => i.Title).ToList());
        }

        [TestMethod]
        public void ExportThenImportGivesTheChannelAddresses()
        {
            var feed = new RSSFeed();
            var first = _server.Serve("first", "First");
            var second = _server.Serve("second", "Second");
            DownLoad(feed, first);
            DownLoad(feed, second);
            var file = Path.Combine(_dataFolder, "settings.xml");

            Assert.IsTrue(ImportExportSettings.Export(file, feed));
            // Import must give back the addresses in the order the channels were added. A file
            // that does not exist must throw ImportExportException.
            CollectionAssert.AreEqual(new[] { first, second }, ImportExportSettings.Import(file));
            Assert.ThrowsException<ImportExportException>(() => ImportExportSettings.Import(Path.Combine(_dataFolder, "none.xml")));
        }

        [TestMethod]
        public void DownLoadErrorIsReportedThroughTheEvent()
        {
            var feed = new RSSFeed();
            // The server does not serve this path. The event must carry an error with an inner
            // exception and no channels, and the feed must keep no channel.
            var e = DownLoad(feed, _server.BaseUrl + "missing");
            Assert.IsNotNull(e.Error);
            Assert.IsNotNull(e.Error.InnerException);
            Assert.IsNull(e.Channels);
            Assert.AreEqual(0, feed.Channels.Count);
            // Text that is not an address must not throw from ConvertToUri or DownLoadFeed. The
            // UriFormatException must arrive through the event.
            Assert.IsInstanceOfType(DownLoad(feed, "not an address").Error, typeof(UriFormatException));
        }
    }
}
