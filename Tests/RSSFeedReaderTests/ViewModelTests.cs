/*
 * Tests the view models over the shared ChannelDataSource singleton. Feeds come from a FeedServer,
 * and the data folder is named by RSSFEEDREADER_DATA, set to a fresh temporary folder. Each test
 * starts with no channels. Adding is asynchronous, so WaitForAdd subscribes to ChannelAdded, runs
 * the add and blocks up to ten seconds for an event. The tests cover the add-feed command's
 * enabling, folders and moves through the dialogs, drag-and-drop order, OPML import into folders,
 * the main window's post commands and renaming.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using RSSFeedReader.Data.Models;
using RSSFeedReader.Data.Tests;
using RSSFeedReader.ViewModels;

namespace RSSFeedReader.Tests
{
    [TestClass]
    public class ViewModelTests
    {
        private static FeedServer _server;
        private static string _dataFolder;
        private static ChannelDataSource Source { get { return ChannelDataSource.Instance; } }

        [ClassInitialize]
        public static void Start(TestContext context)
        {
            _dataFolder = Path.Combine(Path.GetTempPath(), "rssreader-main-" + Guid.NewGuid());
            // Set before Clear first reaches Source.
            Environment.SetEnvironmentVariable("RSSFEEDREADER_DATA", _dataFolder);
            _server = new FeedServer();
        }

        [ClassCleanup]
        public static void Stop()
        {
            _server.Dispose();
            Directory.Delete(_dataFolder, true);
        }

        [TestInitialize]
        public void Clear()
        {
            Source.RemoveAllChannels();
        }

        /// <summary>Runs an action that adds a feed and waits for the data source to answer.</summary>
        private static ChannelAddedEventArgs WaitForAdd(Action add)
        {
            // added keeps the latest event seen before the handler is removed; the wait ends at
            // the first one.
            ChannelAddedEventArgs added = null;
            var done = new ManualResetEventSlim();
            EventHandler<ChannelAddedEventArgs> handler = (s, e) => { added = e; done.Set(); };
            Source.ChannelAdded += handler;
            add();
            Assert.IsTrue(done.Wait(10000));
            Source.ChannelAdded -= handler;
            return added;
        }

        private static ChannelAddedEventArgs Add(string path)
        {
            // The path serves as both server path and upper-cased title, with one post "Post of "
            // + path. For example, Add("a") gives a channel titled "A", which the ordering test
            // relies on.
            return WaitForAdd(() => Source.AddChannel(_server.Serve(path, path.ToUpperInvariant(), "Post of " + path)));
        }

        [TestMethod]
        public void AddNewFeedCommandNeedsAnAddressThenAddsTheFeedToTheTree()
        {
            // Created before the feed is added, so its tree must pick up the new channel through
            // the source's events.
            var manage = new ManageFeedsViewModel();
            var viewModel = new AddNewFeedViewModel();

            // An empty address and text that is not an address both leave the command disabled; a
            // served http address enables it.
            Assert.IsFalse(viewModel.AddNewFeedCommand.CanExecute(null));
            viewModel.FeedUrl = "not an address";
            Assert.IsFalse(viewModel.AddNewFeedCommand.CanExecute(null));
            viewModel.FeedUrl = _server.Serve("news", "News", "First");
            Assert.IsTrue(viewModel.AddNewFeedCommand.CanExecute(null));

            // The command's body names Windows Forms types, which cannot load here; this is its add.
            var added = WaitForAdd(() => Source.AddChannel(viewModel.FeedUrl));

            Assert.IsNull(added.Error);
            // The tree has a single root whose children are the feeds.
            var feed = manage.Channels.Single().Children.Single();
            Assert.AreEqual("News", feed.Title);
            Assert.AreEqual("First", feed.Posts.Single().Title);
        }

        [TestMethod]
        public void NewFolderThenMoveToFolderThroughTheDialogs()
        {
            var feed = Add("moved").NewChannel;
            var manage = new ManageFeedsViewModel();
            var root = manage.Channels.Single();

            // The command's parameter is the new folder's title.
            new AddNewFolderViewModel(null).OkCommand.Execute("Reading");
            var folder = root.Children.Single(c => c.ChannelType == ChannelType.Folder);
            Assert.AreEqual("Reading", folder.Title);

            var move = new MoveToFolderViewModel(root.Children.Single(c => c.ChannelID == feed.ChannelID));
            var closed = false;
            move.RequestClose += (s, e) => closed = true;
            var pickerRoot = move.Channels.Single();
            // The folder is the picker root's only child.
            var pickerFolder = pickerRoot.Children.Single();
            // The tree selects the new node before it deselects the old one.
            pickerRoot.IsSelected = true;
            pickerFolder.IsSelected = true;
            // Deselecting the root after the folder was selected must leave the folder as the
            // chosen target.
            pickerRoot.IsSelected = false;
            move.OkCommand.Execute(null);

            Assert.IsTrue(closed);
            // After OK, the store lists the feed inside the folder, and the manage tree's root
            // holds only the folder.
            Assert.AreEqual(feed, Source.FindChannelById(folder.ChannelID).Children.Single());
            Assert.AreEqual(folder, root.Children.Single());
            Assert.AreEqual(feed.ChannelID, folder.Children.Single().ChannelID);
        }

        [TestMethod]
        public void DroppedFeedTakesThePlaceOfItsTargetInTreeAndStore()
        {
            var a = Add("a").NewChannel;
            var b = Add("b").NewChannel;
            var c = Add("c").NewChannel;
            // A closed Move to folder picker stays subscribed and holds no feeds; it must not stop the move.
            new MoveToFolderViewModel(ChannelViewModel.CreateNew(a));
            var root = new ManageFeedsViewModel().Channels.Single();

            // A drop on a channel moves the dragged one to it, as MainViewModel does for the tree.
            Source.MoveChannel(a.ChannelID, c.ChannelID);
            CollectionAssert.AreEqual(new[] { "B", "C", "A" }, root.Children.Select(x => x.Title).ToList());
            CollectionAssert.AreEqual(new[] { b, c, a }, Source.Channels);

            Source.MoveChannel(a.ChannelID, b.ChannelID);
            CollectionAssert.AreEqual(new[] { "A", "B", "C" }, root.Children.Select(x => x.Title).ToList());
            CollectionAssert.AreEqual(new[] { a, b, c }, Source.Channels);
        }

        [TestMethod]
        public void ImportedFeedsAppearOnceInsideTheirFolders()
        {
            var root = new ManageFeedsViewModel().Channels.Single();
            var file = Path.Combine(_dataFolder, "import.opml");
            // The outer outline's title becomes a folder, and the nested outline's xmlUrl is the
            // feed loaded into it.
            File.WriteAllText(file, "<opml><body><outline title=\"Reading\"><outline xmlUrl=\"" + _server.Serve("inner", "Inner") + "\"/></outline></body></opml>");
            var done = new ManualResetEventSlim();
            EventHandler<ChannelMovedToFolderEventArgs> handler = (s, e) => done.Set();
            Source.ChannelMovedToFolder += handler;
            RSSFeedReader.Data.Utilities.ImportExport.Import(file);
            // Waits for ChannelMovedToFolder rather than ChannelAdded, because the feed is in
            // place only once it reaches its folder.
            Assert.IsTrue(done.Wait(10000));
            Source.ChannelMovedToFolder -= handler;

            // Single also checks that the feed is not shown a second time at root level.
            var folder = root.Children.Single();
            Assert.AreEqual("Reading", folder.Title);
            Assert.AreEqual("Inner", folder.Children.Single().Title);
        }

        [TestMethod]
        public void MainWindowSelectsAFeedWithNoPostsAndOffersPostCommandsOnlyForASelectedPost()
        {
            // The constructor needs the running application, which cannot load here; the property and commands do not.
            var main = (MainViewModel)RuntimeHelpers.GetUninitializedObject(typeof(MainViewModel));
            Assert.IsFalse(main.OpenInBrowserCommand.CanExecute(null));
            Assert.IsFalse(main.CopyLinkCommand.CanExecute(null));

            // A feed served with no items has no selected post, so the post commands stay
            // disabled. The one-post feed below gets its post selected and enables both commands.
            main.CurrentChannel = ChannelViewModel.CreateNew(WaitForAdd(() => Source.AddChannel(_server.Serve("quiet", "Quiet"))).NewChannel);
            Assert.IsNull(main.CurrentChannel.SelectedPost);
            Assert.IsFalse(main.OpenInBrowserCommand.CanExecute(null));

            main.CurrentChannel = ChannelViewModel.CreateNew(Add("busy").NewChannel);
            Assert.AreEqual("Post of busy", main.CurrentChannel.SelectedPost.Title);
            Assert.IsTrue(main.OpenInBrowserCommand.CanExecute(null));
            Assert.IsTrue(main.CopyLinkCommand.CanExecute(null));
        }

        [TestMethod]
        public void RenameNeedsATitleThenRenamesTheChannel()
        {
            // AddNewFolder returns the channel directly, so no WaitForAdd is needed.
            var channelViewModel = ChannelViewModel.CreateNew(Source.AddNewFolder("Old"));
            var rename = new RenameChannelViewModel(channelViewModel);
            var closed = false;
            rename.RequestClose += (s, e) => closed = true;

            // An empty title disables OK. Executing it with "New" renames both the view model and
            // the stored channel and closes the dialog.
            Assert.IsFalse(rename.OKCommand.CanExecute(""));
            rename.OKCommand.Execute("New");

            Assert.IsTrue(closed);
            Assert.AreEqual("New", channelViewModel.Title);
            Assert.AreEqual("New", Source.FindChannelById(channelViewModel.ChannelID).Title);
        }
    }
}
