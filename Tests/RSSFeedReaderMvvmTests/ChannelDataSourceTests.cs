/*
 * Tests the shared ChannelDataSource singleton against a FeedServer: adding, removing, export and
 * import, saving, synchronising and load failures. Class setup moves the local application data
 * folder into a fresh temporary folder and writes an empty saved list there. Each test then starts
 * by removing every channel, so it sees only what it adds. Loading is asynchronous, so WaitFor
 * subscribes to the loaded and failed events, runs the action and blocks until a given number of
 * either has fired.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using RSSFeedReader.Data.Tests;
using RSSFeedReader.Models;

namespace RSSFeedReader.Mvvm.Tests
{
    [TestClass]
    public class ChannelDataSourceTests
    {
        private static FeedServer _server;
        private static string _dataHome;
        private static string _dataFile;
        private static ChannelDataSource Source { get { return ChannelDataSource.Instance; } }

        [ClassInitialize]
        public static void Start(TestContext context)
        {
            // The data folder is the user's local application data; a saved empty list keeps the
            // built-in internet feeds from loading.
            _dataHome = Path.Combine(Path.GetTempPath(), "rssreader-mvvm-" + Guid.NewGuid());
            Directory.CreateDirectory(_dataHome);
            // XDG_DATA_HOME is set before GetFolderPath, so on Unix LocalApplicationData resolves
            // inside the temporary folder rather than the user's real data.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
            _dataFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GARMEREX Systems", "RSS Feed Reader", "feeds.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(_dataFile));
            // This file is written before Clear first reaches Source.
            File.WriteAllText(_dataFile, "<ChannelDataSource />");
            _server = new FeedServer();
        }

        [ClassCleanup]
        public static void Stop()
        {
            _server.Dispose();
            // The saved list and the export file both sit under _dataHome, so this removes them
            // too.
            Directory.Delete(_dataHome, true);
        }

        [TestInitialize]
        public void Clear()
        {
            // Keeps channels from an earlier test out of the counts and order that this test
            // asserts.
            Source.RemoveAllChannels();
        }

        /// <summary>
        /// count is the total number of events of either kind; the import of two feeds waits for
        /// two. loaded and failed hold only the last event of each kind, or null if none fired. If
        /// the wait times out, the Assert throws before the handlers are removed.
        /// </summary>
        private static void WaitFor(Action start, int count, out ChannelLoadedEventArgs loaded, out FeedLoadExceptionEventArgs failed)
        {
            ChannelLoadedEventArgs lastLoaded = null;
            FeedLoadExceptionEventArgs lastFailed = null;
            var done = new CountdownEvent(count);
            EventHandler<ChannelLoadedEventArgs> onLoaded = (s, e) => { lastLoaded = e; done.Signal(); };
            EventHandler<FeedLoadExceptionEventArgs> onFailed = (s, e) => { lastFailed = e; done.Signal(); };
            Source.ChannelLoaded += onLoaded;
            Source.FeedLoadException += onFailed;
            start();
            Assert.IsTrue(done.Wait(10000));
            Source.ChannelLoaded -= onLoaded;
            Source.FeedLoadException -= onFailed;
            loaded = lastLoaded;
            failed = lastFailed;
        }

        private static Channel Add(string url)
        {
            ChannelLoadedEventArgs loaded;
            FeedLoadExceptionEventArgs failed;
            // Fails the test if the load reported an error instead of a channel.
            WaitFor(() => Source.AddChannel(url), 1, out loaded, out failed);
            Assert.IsNull(failed);
            return loaded.NewChannel;
        }

        [TestMethod]
        public void AddChannelLoadsTheChannelAndItsPosts()
        {
            var url = _server.Serve("mvvm", "Mvvm", "first", "second");
            var channel = Add(url);

            Assert.AreEqual("Mvvm", channel.Title);
            CollectionAssert.AreEqual(new[] { "first", "second" }, channel.Posts.Select(p => p.Title).ToList());
            Assert.AreEqual("Text of first", channel.Posts[0].Description);
            Assert.IsTrue(Source.ContainsChannel(url));
        }

        [TestMethod]
        public void RemoveChannelDropsIt()
        {
            var url = _server.Serve("removed", "Removed");
            Add(url);
            Channel old = null;
            Source.ChannelRemoved += (s, e) => old = e.OldChannel;

            Source.RemoveChannel(url);

            Assert.AreEqual(url, old.Url);
            Assert.IsFalse(Source.ContainsChannel(url));
        }

        [TestMethod]
        public void ExportThenImportAddsTheChannelsAgain()
        {
            var first = _server.Serve("a", "A");
            var second = _server.Serve("b", "B");
            Add(first);
            Add(second);
            var file = Path.Combine(_dataHome, "export.xml");
            ImportExport.Export(file);
            Source.RemoveAllChannels();

            ChannelLoadedEventArgs loaded;
            FeedLoadExceptionEventArgs failed;
            WaitFor(() => ImportExport.Import(file), 2, out loaded, out failed);

            CollectionAssert.AreEquivalent(new[] { first, second }, Source.Channels.Select(c => c.Url).ToList());
            File.WriteAllText(file, "<Other />");
            // A file whose root is not the exported element makes Import throw an
            // ImportExportException whose inner exception is also an ImportExportException.
            Assert.IsInstanceOfType(Assert.ThrowsException<ImportExportException>(() => ImportExport.Import(file)).InnerException, typeof(ImportExportException));
        }

        [TestMethod]
        public void SaveWritesTheChannelsAndReadPosts()
        {
            var url = _server.Serve("saved", "Saved", "read");
            Add(url);
            Source.ReadPosts.Add("http://example.org/saved/read");
            Source.Save();

            var saved = XElement.Load(_dataFile);
            // The saved file must hold exactly one Url element, the served address, and one
            // ReadPosts child with the marked post link.
            Assert.AreEqual(url, saved.Descendants("Url").Single().Value);
            Assert.AreEqual("http://example.org/saved/read", saved.Element("ReadPosts").Elements().Single().Value);
        }

        [TestMethod]
        public void SyncOfAChannelRemovedMeanwhileIsDropped()
        {
            var url = _server.Serve("dropped", "Dropped", "old");
            Add(url);
            // SyncChannel is expected to capture CompletionContext as the current context and post
            // its completion there. Done is set when OperationCompleted is called on it.
            var context = new CompletionContext();
            // A sync that still completes for the removed channel fails here. The exception is
            // caught by Post into Error and checked below, so it is not lost on another thread.
            EventHandler<ChannelLoadedEventArgs> synced = (s, e) => Assert.Fail("synchronised");
            Source.ChannelSynchronised += synced;
            SynchronizationContext.SetSynchronizationContext(context);
            // The server answers only once the lock is released, so the removal comes first.
            lock (_server.Feeds)
            {
                Source.SyncChannel(url);
                // Cleared right after SyncChannel, so RemoveChannel and later tests do not run on
                // this context.
                SynchronizationContext.SetSynchronizationContext(null);
                Source.RemoveChannel(url);
            }

            Assert.IsTrue(context.Done.Wait(10000));
            Source.ChannelSynchronised -= synced;
            Assert.IsNull(context.Error);
            Assert.IsFalse(Source.ContainsChannel(url));
        }

        /// <summary>Runs a worker's completion where it is posted and keeps what it threw.</summary>
        private sealed class CompletionContext : SynchronizationContext
        {
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public Exception Error;

            /// <summary>
            /// Runs the callback at once on the calling thread instead of queuing it. Any
            /// exception, including a failed assertion, is kept in Error.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                try
                {
                    d(state);
                }
                catch (Exception e)
                {
                    Error = e;
                }
            }

            public override void OperationCompleted()
            {
                Done.Set();
            }
        }

        [TestMethod]
        public void UnreachableOrEmptyFeedReportsFeedLoadException()
        {
            ChannelLoadedEventArgs loaded;
            FeedLoadExceptionEventArgs failed;
            WaitFor(() => Source.AddChannel(_server.BaseUrl + "missing"), 1, out loaded, out failed);
            // The missing path gets a 404, so the error carries the URL and an inner exception.
            Assert.AreEqual(_server.BaseUrl + "missing", failed.Error.Url);
            Assert.IsNotNull(failed.Error.InnerException);

            // "<rss />" has no channel, so the load fails with this URL and no channel is added.
            _server.Feeds["empty"] = "<rss />";
            WaitFor(() => Source.AddChannel(_server.BaseUrl + "empty"), 1, out loaded, out failed);
            Assert.AreEqual(_server.BaseUrl + "empty", failed.Error.Url);
            Assert.AreEqual(0, Source.Channels.Count);
        }
    }
}
