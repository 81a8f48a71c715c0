/*
 * Keeps a tree of channel view models in step with the shared ChannelDataSource and exposes the
 * commands behind the main window. At startup it subscribes to the data source's add, sync,
 * remove, folder and move events, builds one ChannelViewModel per stored channel, and starts a
 * timer that resyncs every feed. Later changes reach the tree through those event handlers;
 * commands only ask the data source to act and wait for the matching event. Selecting a channel in
 * the tree makes it CurrentChannel and sets the window title, and that current channel is what the
 * per-channel commands act on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;

using RSSFeedReader.Controls;
using RSSFeedReader.Data.Models;
using RSSFeedReader.Resources;
using RSSFeedReader.Data.Utilities;

namespace RSSFeedReader.ViewModels
{
    public class MainViewModel : MyViewModelBase
    {
        #region Fields

        /// <summary>
        /// Messenger token. Drag-and-drop completions are sent under this token, and Initialize
        /// registers OnChannelDragDropCompleted for messages carrying it.
        /// </summary>
        public static string ChannelDragDropCompleted = "ChannelDragDropCompleted";

        /// <summary>
        /// The channel or folder whose posts are shown. It is set from tree selection in
        /// OnChannelViewModelPropertyChanged, and cleared after a delete.
        /// </summary>
        private ChannelViewModel _currentChannel;
        /// <summary>
        /// Top-level nodes of the channel tree. Folders hold their members in Children, so items
        /// nested in folders are not in this list.
        /// </summary>
        private readonly ObservableCollection<ChannelViewModel> _channels;
        /// <summary>
        /// Static alias of the last instance's _channels, reassigned after every load or top-level
        /// add. It is read through ChannelCollection without a MainViewModel reference.
        /// </summary>
        private static ObservableCollection<ChannelViewModel> _channelCollection;
        private DispatcherTimer _timer;
        /// <summary>
        /// Time of the last successful sync handled by OnChannelSynched. It stays at its default
        /// value until the first sync arrives.
        /// </summary>
        private DateTime _lastUpdated;

        /// <summary>
        /// Each command field is filled on the first read of its property and reused after that, so
        /// bindings always get the same RelayCommand instance.
        /// </summary>
        private RelayCommand _exitCommand;
        private RelayCommand _addNewFeedCommand;
        private RelayCommand _openInBrowserCommand;
        private RelayCommand _syncChannelCommand;
        private RelayCommand _syncAllChannelsCommand;
        private RelayCommand _importFeedsCommand;
        private RelayCommand _exportFeedsCommand;
        private RelayCommand _deleteChannelCommand;
        private RelayCommand _deleteAllChannelsCommand;
        private RelayCommand _copyLinkCommand;
        private RelayCommand _manageFeedsCommand;
        private RelayCommand _viewErrorLogCommand;

        #endregion

        #region Constructor

        public MainViewModel()
        {
            // The collection must exist before Initialize runs, because LoadChannels and the event
            // handlers add to it.
            _channels = new ObservableCollection<ChannelViewModel>();
            Initialize();
        }

        #endregion

        #region Methods

        private void Initialize()
        {
            // The handlers are wired before LoadChannels runs, so events the data source raises
            // while loading still reach this view model.
            ChannelDataSource.Instance.ChannelAdded += new EventHandler<ChannelAddedEventArgs>(OnChannelAdded);
            ChannelDataSource.Instance.ChannelSynchronised += new EventHandler<ChannelSynchronisedEventArgs>(OnChannelSynched);
            ChannelDataSource.Instance.ChannelRemoved += new EventHandler<ChannelRemovedEventArgs>(OnChannelRemoved);
            ChannelDataSource.Instance.ChannelFolderAdded += new EventHandler<ChannelFolderAddedEventArgs>(OnChannelFolderAdded);
            ChannelDataSource.Instance.ChannelMovedToFolder += new EventHandler<ChannelMovedToFolderEventArgs>(OnChannelMovedToFolder);
            ChannelDataSource.Instance.ChannelMoved += new EventHandler<ChannelMovedEventArgs>(OnChannelMoved);
            Messenger.Default.Register<MyTreeViewDragEventArgs>(this, ChannelDragDropCompleted, OnChannelDragDropCompleted);

            // Routes any exception not caught on the UI dispatcher to
            // OnDispatcherUnhandledException, which logs it and marks it handled.
            Application.Current.DispatcherUnhandledException += this.OnDispatcherUnhandledException;

            LoadChannels();
            _channelCollection = _channels;

            // A DispatcherTimer raises Tick on the dispatcher thread that created it, so
            // OnRefreshTimer can change bound collections directly. RefreshPeriod is read as
            // minutes: a value of 30 gives a sync every thirty minutes. It is read only here, so a
            // later change to it does not alter this interval.
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromMinutes(ChannelDataSource.Instance.RefreshPeriod);
            _timer.Tick += OnRefreshTimer;
            _timer.Start();
        }

        /// <summary>
        /// Wraps each stored channel in a view model and hooks PropertyChanged on it and on its
        /// whole subtree, so selecting a nested item updates CurrentChannel too.
        /// </summary>
        private void LoadChannels()
        {
            ChannelViewModel viewModel = null;

            foreach (var channel in ChannelDataSource.Instance.Channels)
            {
                viewModel = ChannelViewModel.CreateNew(channel);
                InitializeChannelViewModel(viewModel);
                _channels.Add(viewModel);
            }

            Thread.Sleep(1000);
        }

        /// <summary>
        /// Searches every top-level node and its descendants, depth first, and returns the first
        /// node whose ChannelID matches. If nothing matches it logs a warning and returns null, so
        /// callers must allow for null.
        /// </summary>
        private ChannelViewModel FindChannelViewModelById(Guid id)
        {
            ChannelViewModel viewModel = null;

            foreach (var channel in Channels)
            {
                viewModel = FindChannelViewModelById(channel, id).FirstOrDefault();

                if (viewModel != null)
                    return viewModel;
            }

            Logger.LogMessage(Strings.LogTypeWarning, String.Format("No ChannelViewModel with '{0}' id could be found, why?", id));

            return null;
        }

        /// <summary>
        /// Lazy pre-order walk: a node is yielded before its children. Because the caller takes
        /// FirstOrDefault, the walk stops at the first match and the rest of the tree is not
        /// visited.
        /// </summary>
        private IEnumerable<ChannelViewModel> FindChannelViewModelById(ChannelViewModel channelViewModel, Guid id)
        {
            if (channelViewModel.ChannelID == id)
                yield return channelViewModel;

            foreach (var childChannelViewModel in channelViewModel.Children)
            {
                foreach (var vm in FindChannelViewModelById(childChannelViewModel, id))
                    yield return vm;
            }
        }

        /// <summary>
        /// Subscribes the selection and title handler on a node and on all its descendants, so
        /// every node in a subtree reports to this view model.
        /// </summary>
        private void InitializeChannelViewModel(ChannelViewModel channelViewModel)
        {
            channelViewModel.PropertyChanged += new PropertyChangedEventHandler(OnChannelViewModelPropertyChanged);

            foreach (var channel in channelViewModel.Children)
            {
                InitializeChannelViewModel(channel);
            }
        }

        /// <summary>
        /// Mirror of InitializeChannelViewModel, used before a node is dropped from the tree.
        /// Removing a freshly created delegate works because delegates compare equal when they
        /// share the same target and method.
        /// </summary>
        private void UnInitializeChannelViewModel(ChannelViewModel channelViewModel)
        {
            channelViewModel.PropertyChanged -= new PropertyChangedEventHandler(OnChannelViewModelPropertyChanged);

            foreach (var channel in channelViewModel.Children)
            {
                UnInitializeChannelViewModel(channel);
            }
        }

        /// <summary>
        /// Used by command CanExecute checks. It is true only when at least one top-level node
        /// exists; a lone empty folder still counts.
        /// </summary>
        private bool HasChannels()
        {
            return (Channels.Count > 0 && Channels != null);
        }

        /// <summary>
        /// Returns true, after showing and logging the error, only when the add event carries a
        /// FeedLoadException. The message is built from both the exception and its inner exception.
        /// Any other error type, or no error, returns false.
        /// </summary>
        private bool IsErrorOnDownload(ChannelAddedEventArgs e)
        {
            FeedLoadException exception = e.Error as FeedLoadException;

            if (exception != null)
            {
                DisplayMessage.ShowMessage(
                    String.Format(Strings.MainViewModel_FeedLoadException, exception.Message, exception.InnerException.Message),
                    Strings.ApplicationName,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Information);

                Logger.LogMessage(Strings.LogTypeWarning, String.Format(Strings.MainViewModel_FeedLoadException, exception.Message, exception.InnerException.Message));

                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles a failed sync. It finds the node by the ChannelID in the exception and clears
        /// its loading flag so its busy indicator stops. If the lookup returns null, the exception
        /// from setting the flag is caught here and the warning is still logged. It returns true so
        /// OnChannelSynched skips updating the posts.
        /// </summary>
        private bool IsErrorOnSynchronise(ChannelSynchronisedEventArgs e)
        {
            FeedSynchroniseException exception = e.Error as FeedSynchroniseException;

            if (exception != null)
            {
                try
                {
                    var channelViewModelSynched = FindChannelViewModelById(exception.ChannelID);
                    channelViewModelSynched.IsLoading = false;
                }
                catch
                { }

                Logger.LogMessage(Strings.LogTypeWarning, String.Format(Strings.MainViewModel_FeedSynchroniseException, exception.Message, exception.InnerException.Message));

                return true;
            }

            return false;
        }

        /// <summary>
        /// Marks every feed in the tree as loading before a full sync. OnChannelSynched or
        /// IsErrorOnSynchronise clear the flag again per channel.
        /// </summary>
        private void SetIsLoadingAll()
        {
            foreach (var channel in Channels)
            {
                SetIsLoading(channel);
            }
        }

        /// <summary>
        /// Only leaves are flagged. A node with children recurses into them and is not flagged
        /// itself, and an empty folder is skipped. Example: a folder holding feeds A and B, plus a
        /// root feed C, flags A, B and C but not the folder.
        /// </summary>
        private void SetIsLoading(ChannelViewModel channelViewModel)
        {
            if (channelViewModel.Children.Count > 0)
            {
                foreach (var child in channelViewModel.Children)
                    SetIsLoading(child);
            }
            else
            {
                if (channelViewModel.ChannelType == ChannelType.Folder)
                    return;

                channelViewModel.IsLoading = true;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Timer tick. It does nothing when the tree is empty. Otherwise it flags all feeds as
        /// loading and asks the data source to sync them, and the results come back through
        /// ChannelSynchronised.
        /// </summary>
        private void OnRefreshTimer(object sender, EventArgs e)
        {
            if (Channels.Count == 0)
                return;

            SetIsLoadingAll();
            ChannelDataSource.Instance.SyncAllChannels();

            Logger.LogMessage(Strings.LogTypeInformation, "Refresh feeds called @ " + DateTime.Now.ToString());
        }

        /// <summary>
        /// A failed download adds nothing, because IsErrorOnDownload has already reported it. A
        /// successful add always goes to the top level of the tree.
        /// </summary>
        private void OnChannelAdded(object sender, ChannelAddedEventArgs e)
        {
            if (IsErrorOnDownload(e))
                return;

            var viewModel = ChannelViewModel.CreateNew(e.NewChannel);
            InitializeChannelViewModel(viewModel);
            _channels.Add(viewModel);

            _channelCollection = _channels;
        }

        /// <summary>
        /// Replaces a synced channel's posts with fresh view models. It tries to reselect the post
        /// the user had selected, matched by Link, because the old PostViewModel objects are thrown
        /// away by the Clear.
        /// </summary>
        private void OnChannelSynched(object sender, ChannelSynchronisedEventArgs e)
        {
            ChannelViewModel channelViewModelSynched = null;
            PostViewModel vm = null;

            string previousPostLink = String.Empty;

            if (IsErrorOnSynchronise(e))
                return;

            try
            {
                // Exceptions from the lookup are logged and end the update. The later null check
                // handles the case where the lookup finds nothing.
                channelViewModelSynched = FindChannelViewModelById(e.SynchronisedChannel.ChannelID);
            }
            catch (Exception ex)
            {
                Logger.LogMessage(Strings.LogTypeInformation, ex.Message);
                return;
            }

            // A channel removed while it synced is no longer in the tree.
            if (channelViewModelSynched == null)
                return;

            // The selected post's Link is recorded before the posts are cleared, because after the
            // Clear there is no way to know which post was selected.
            if (channelViewModelSynched.SelectedPost != null)
            {
                previousPostLink = channelViewModelSynched.SelectedPost.Link;
            }

            channelViewModelSynched.Posts.Clear();
            e.SynchronisedChannel.Posts.ForEach(post => channelViewModelSynched.Posts.Add(new PostViewModel(post)));

            _lastUpdated = DateTime.Now;

            channelViewModelSynched.IsLoading = false;

            // Single throws if no post or more than one post has the old link. That exception is
            // logged and control falls through to the default selection below. Example: if the
            // selected post is no longer in the feed, a current channel gets its first post
            // selected instead.
            if (!String.IsNullOrEmpty(previousPostLink))
            {
                try
                {
                    vm = channelViewModelSynched.Posts.Single(post => post.Link == previousPostLink);
                    var index = channelViewModelSynched.Posts.IndexOf(vm);
                    // Only a unique match reaches this line, which selects it and returns,
                    // skipping the default selection below.
                    channelViewModelSynched.Posts[index].IsSelected = true;
                    return;
                }
                catch (Exception ex)
                {
                    Logger.LogMessage(Strings.LogTypeInformation, ex.Message);
                }
            }

            // A channel that is not on screen loses its selection. The current channel gets its
            // first post selected, if it has one.
            if (!channelViewModelSynched.Equals(CurrentChannel))
                channelViewModelSynched.SelectedPost = null;
            else if (channelViewModelSynched.Posts.Count > 0)
                channelViewModelSynched.Posts[0].IsSelected = true;
        }

        /// <summary>
        /// The node is unhooked from PropertyChanged for its whole subtree first. It is then
        /// removed from its parent folder's Children if it has a parent, or from the top-level list
        /// if not.
        /// </summary>
        private void OnChannelRemoved(object sender, ChannelRemovedEventArgs e)
        {
            ChannelViewModel channelViewModel = FindChannelViewModelById(e.OldChannel.ChannelID);

            if (channelViewModel == null)
                return;
            
            UnInitializeChannelViewModel(channelViewModel);

            if (channelViewModel.Parent != null)
            {
                // The parent is looked up again by ID rather than used directly from
                // channelViewModel.Parent, so the removal acts on the node that is actually in
                // this tree.
                var parent = FindChannelViewModelById(channelViewModel.Parent.ChannelID);
                parent.Children.Remove(channelViewModel);
            }
            else
            {
                Channels.Remove(channelViewModel);
            }
        }

        /// <summary>
        /// A folder with no parent goes to the top level. A folder inside another folder is added
        /// to that folder's Children, gets its Parent set, and the parent is expanded so the new
        /// folder is visible.
        /// </summary>
        private void OnChannelFolderAdded(object sender, ChannelFolderAddedEventArgs e)
        {
            ChannelViewModel viewModel = null;

            if (e.Parent == null)
            {
                viewModel = ChannelViewModel.CreateNew(e.NewFolder);
                InitializeChannelViewModel(viewModel);
                _channels.Add(viewModel);
                _channelCollection = _channels;
            }
            else
            {
                var channelViewModel = FindChannelViewModelById(e.Parent.ChannelID);
                viewModel = ChannelViewModel.CreateNew(e.NewFolder);
                InitializeChannelViewModel(viewModel);
                channelViewModel.Children.Add(viewModel);
                viewModel.Parent = channelViewModel;
                _channelCollection = _channels;
                channelViewModel.IsExpanded = true;
            }
        }

        /// <summary>
        /// Three cases, picked by where the channel is now and where it goes. A nested channel
        /// going to a folder moves between folders. A top-level channel going to a folder leaves
        /// the top-level list. A null destination returns the channel from its folder to the top
        /// level, at the end. Each time, the destination folder is expanded.
        /// </summary>
        private void OnChannelMovedToFolder(object sender, ChannelMovedToFolderEventArgs e)
        {
            ChannelViewModel newParentViewModel = null;
            ChannelViewModel toMoveViewModel = null;

            toMoveViewModel = FindChannelViewModelById(e.ChannelToMove.ChannelID);

            if (e.DestinationFolder != null)
                newParentViewModel = FindChannelViewModelById(e.DestinationFolder.ChannelID);

            if (toMoveViewModel.Parent != null && newParentViewModel != null)
            {
                var oldParentViewModel = FindChannelViewModelById(toMoveViewModel.Parent.ChannelID);
                oldParentViewModel.Children.Remove(toMoveViewModel);
                newParentViewModel.Children.Add(toMoveViewModel);
                toMoveViewModel.Parent = newParentViewModel;
                newParentViewModel.IsExpanded = true;
            }
            else if (newParentViewModel != null)
            {
                Channels.Remove(toMoveViewModel);
                newParentViewModel.Children.Add(toMoveViewModel);
                toMoveViewModel.Parent = newParentViewModel;
                newParentViewModel.IsExpanded = true;
            }
            else
            {
                var parentViewModel = FindChannelViewModelById(toMoveViewModel.Parent.ChannelID);
                parentViewModel.Children.Remove(toMoveViewModel);
                toMoveViewModel.Parent = null;
                Channels.Add(toMoveViewModel);
            }
        }

        /// <summary>
        /// Reacts to changes raised by any node in the tree. A node that becomes selected is made
        /// CurrentChannel and named in the window title. A title change on the current node
        /// refreshes the window title. Deselection events are ignored, so CurrentChannel keeps its
        /// value until another node is selected.
        /// </summary>
        private void OnChannelViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var viewModel = sender as ChannelViewModel;

            if (e.PropertyName == "IsSelected" && viewModel.IsSelected)
            {
                CurrentChannel = viewModel;
                Application.Current.MainWindow.Title = String.Format(Strings.MainView_Title_CurrentChannel, CurrentChannel.Title);
            }
            else if (e.PropertyName == "Title" && CurrentChannel == viewModel)
            {
                Application.Current.MainWindow.Title = String.Format(Strings.MainView_Title_CurrentChannel, CurrentChannel.Title);
            }
        }

        /// <summary>
        /// Builds a log entry from the message, the inner exception's message if there is one, and
        /// the stack trace, separated by tabs. The user sees only a generic message, while the full
        /// detail goes to the log.
        /// </summary>
        void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var builder = new StringBuilder();
            builder.Append(String.Format("An unhandled application error has occured message: {0}", e.Exception.Message));

            if (e.Exception.InnerException != null)
                builder.Append(String.Format("\tInnerException: {0}", e.Exception.InnerException.Message));

            builder.Append(String.Format("\tStack trace: {0}", e.Exception.StackTrace));

            DisplayMessage.ShowMessage(
                    Strings.DispatcherUnhandledExceptionMessage,
                    Strings.ApplicationName,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Exclamation);

            Logger.LogMessage(Strings.LogTypeFatalError, builder.ToString());

            // Marking the exception handled stops WPF from ending the application after the
            // dialog.
            e.Handled = true;
        }

        /// <summary>
        /// Dropping onto a channel or folder passes that node's ID. Dropping onto the main or
        /// manage-feeds view passes Guid.Empty to mean the top level. This handler only asks the
        /// data source to move; the tree changes only in OnChannelMoved and OnChannelMovedToFolder.
        /// </summary>
        private void OnChannelDragDropCompleted(MyTreeViewDragEventArgs e)
        {
            if (e.Destination is ChannelViewModel)
            {
                ChannelDataSource.Instance.MoveChannel(e.Source.ChannelID, ((ChannelViewModel)e.Destination).ChannelID);
            }
            else if (e.Destination is MainViewModel || e.Destination is ManageFeedsViewModel)
            {
                ChannelDataSource.Instance.MoveChannel(e.Source.ChannelID, Guid.Empty);
            }
        }

        /// <summary>
        /// Reorders the tree after a move. There are four cases, depending on whether the moved
        /// node and the target each have a parent. A target that is the last sibling gets the node
        /// after it, and a first sibling gets the node before it. Otherwise an index taken from the
        /// target's position decides the slot. A null target sends the node to the end of the top
        /// level.
        /// </summary>
        void OnChannelMoved(object sender, ChannelMovedEventArgs e)
        {
            ChannelViewModel toMove; //channel we want to move
            ChannelViewModel toMoveTo; //if null then it's moved to root
            ChannelViewModel toMoveParent;
            ChannelViewModel toMoveToParent;
            int index = -1;
            List<ChannelViewModel> channels;
            
            // Nodes are looked up through Common.FindChannelViewModelById over this copy of the
            // top-level list. ToList copies only the references, so the nodes found are the live
            // nodes in the tree.
            channels = _channels.ToList();

            toMove = Common.FindChannelViewModelById(e.ChannelToMove.ChannelID, channels);
            toMoveParent = toMove.Parent == null ? null : Common.FindChannelViewModelById(toMove.Parent.ChannelID, channels);

            if (e.ChannelToMoveTo == null)
            {
                toMoveParent.Children.Remove(toMove);
                toMove.Parent = null;
                _channels.Add(toMove);
                return;
            }

            toMoveTo = Common.FindChannelViewModelById(e.ChannelToMoveTo.ChannelID, channels);
            toMoveToParent = toMoveTo.Parent == null ? null : Common.FindChannelViewModelById(toMoveTo.Parent.ChannelID, channels);

            if (toMoveParent != null && toMoveToParent != null)
            {
                // Same-parent moves take the target's index before the removal. Example: in
                // children [A,B,C,D], dropping A on C gives index 2; removing A leaves [B,C,D],
                // and inserting at 2 gives [B,C,A,D]. Dropping D on B gives index 1, which leads
                // to [A,D,B,C].
                index = toMoveToParent.Children.IndexOf(toMoveTo);

                if (toMoveParent == toMoveToParent)
                {
                    if (toMoveTo == toMoveToParent.Children.Last())
                    {
                        toMoveParent.Children.Remove(toMove);
                        toMoveToParent.Children.Add(toMove);
                    }
                    else if (toMoveTo == toMoveToParent.Children.First())
                    {
                        toMoveParent.Children.Remove(toMove);
                        toMoveToParent.Children.Insert(0, toMove);
                    }
                    else
                    {
                        toMoveParent.Children.Remove(toMove);
                        toMoveToParent.Children.Insert(index, toMove);
                    }

                    toMove.Parent = toMoveToParent;
                }
                else
                {
                    // Between folders, the index was taken in the target's own list, which the
                    // removal does not change. So the node lands at the target's old slot, just
                    // before the target.
                    toMoveParent.Children.Remove(toMove);

                    if (toMoveTo == toMoveToParent.Children.Last())
                    {
                        toMoveToParent.Children.Add(toMove);
                    }
                    else if (toMoveTo == toMoveToParent.Children.First())
                    {
                        toMoveToParent.Children.Insert(0, toMove);
                    }
                    else
                    {
                        toMoveToParent.Children.Insert(index, toMove);
                    }

                    toMove.Parent = toMoveToParent;
                }
            }
            else if (toMoveParent == null && toMoveToParent != null)
            {
                // From the top level into a folder, the node is placed one after the target.
                // Example: in a folder [X,Y,Z], dropping onto Y gives index 1 and inserts at 2,
                // giving [X,Y,node,Z].
                index = toMoveToParent.Children.IndexOf(toMoveTo);
                _channels.Remove(toMove);

                if (toMoveTo == toMoveToParent.Children.Last())
                {
                    toMoveToParent.Children.Add(toMove);
                }
                else if (toMoveTo == toMoveToParent.Children.First())
                {
                    toMoveToParent.Children.Insert(0, toMove);
                }
                else
                {
                    toMoveToParent.Children.Insert(index + 1, toMove);
                }

                toMove.Parent = toMoveToParent;
            }
            else if (toMoveParent != null && toMoveToParent == null)
            {
                // Out of a folder onto a top-level target, the node is also placed one after the
                // target. The index is read from _channels, which the removal from the old folder
                // does not affect.
                index = _channels.IndexOf(toMoveTo);
                toMoveParent.Children.Remove(toMove);

                if (toMoveTo == _channels.Last())
                {
                    _channels.Add(toMove);
                }
                else if (toMoveTo == _channels.First())
                {
                    _channels.Insert(0, toMove);
                }
                else
                {
                    _channels.Insert(index + 1, toMove);
                }

                toMove.Parent = null;
            }
            else if (toMoveParent == null && toMoveToParent == null)
            {
                // Both at the top level. The index is taken before the node is removed, so the
                // result depends on direction, as with siblings in the same folder. Example: in
                // [A,B,C,D], dropping D on B gives index 1 and then [A,D,B,C].
                index = _channels.IndexOf(toMoveTo);

                if (toMoveTo == _channels.Last())
                {
                    _channels.Remove(toMove);
                    _channels.Add(toMove);
                }
                else if (toMoveTo == _channels.First())
                {
                    _channels.Remove(toMove);
                    _channels.Insert(0, toMove);
                }
                else
                {
                    _channels.Remove(toMove);
                    _channels.Insert(index, toMove);
                }

                // toMoveToParent is null in this case, so the node stays at the top level with no
                // parent.
                toMove.Parent = toMoveToParent;
            }
            else
            {
                Logger.LogMessage(Strings.LogTypeFatalError, "Unable to move channel");
            }
        }

        #endregion

        #region Properties

        public ObservableCollection<ChannelViewModel> Channels
        {
            get { return _channels; }
        }

        /// <summary>
        /// Setting the same value again does nothing and raises no notification.
        /// </summary>
        public ChannelViewModel CurrentChannel
        {
            get { return _currentChannel; }
            set
            {
                if (_currentChannel == value)
                    return;

                _currentChannel = value;

                if (_currentChannel != null)
                {
                    // A feed with no selection gets its first post selected whenever it becomes
                    // current. Folders and feeds with no posts are left alone.
                    if (_currentChannel.SelectedPost == null && _currentChannel.ChannelType == ChannelType.Feed && _currentChannel.Posts.Count > 0)
                    {
                        _currentChannel.Posts[0].IsSelected = true;
                    }
                }

                // Raised for every new value, null included, so views bound to the current channel
                // clear themselves after a delete.
                RaisePropertyChanged("CurrentChannel");
            }
        }

        /// <summary>
        /// Read-only. It only changes inside OnChannelSynched.
        /// </summary>
        public DateTime LastUpdated
        {
            get { return _lastUpdated; }
        }

        public DispatcherTimer Timer
        {
            get { return _timer; }
        }

        /// <summary>
        /// Builds ApplicationDataLocation\Log\Log.txt. On each read it creates the folder and an
        /// empty file if they are missing, so ViewErrorLogCommand always has an existing file to
        /// open. CreateText returns an open StreamWriter, which is disposed at once so the file is
        /// not left locked.
        /// </summary>
        public static string LogFile
        {
            get
            {
                string logFile = Path.Combine(Path.Combine(ChannelDataSource.Instance.ApplicationDataLocation, "Log"), "Log.txt");

                if (!File.Exists(logFile))
                {
                    if (!Directory.Exists(Path.GetDirectoryName(logFile)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(logFile));
                    }

                    File.CreateText(logFile).Dispose();
                }

                return logFile;
            }
        }

        #endregion

        #region Commands

        #region ExitCommand

        public RelayCommand ExitCommand
        {
            get
            {
                return _exitCommand ?? (_exitCommand = new RelayCommand(
                    () =>
                    {
                        OnRequestClose();
                    }));
            }
        }

        #endregion

        #region AddNewFeedCommand

        public RelayCommand AddNewFeedCommand
        {
            get
            {
                // Adding a feed is allowed only while the data source reports the network as
                // available. The view opened here adds the feed, and the result comes back through
                // ChannelAdded.
                return _addNewFeedCommand ?? (_addNewFeedCommand = new RelayCommand(
                    () =>
                    {
                        DisplayWindow.ShowAddNewFeedView();

                    },
                    () =>
                    {
                        return ChannelDataSource.Instance.IsNetworkAvailable;
                    }));
            }
        }

        #endregion

        #region OpenInBrowserCommand

        public RelayCommand OpenInBrowserCommand
        {
            get
            {
                return _openInBrowserCommand ?? (_openInBrowserCommand = new RelayCommand(
                    () =>
                    {
                        Uri link;

                        // Only an absolute http or https link is launched. Anything else, such as
                        // a relative link or another scheme, is ignored without a message.
                        // UseShellExecute lets the shell open the URL in the default browser.
                        if (Uri.TryCreate(CurrentChannel.SelectedPost.Link, UriKind.Absolute, out link) &&
                            (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
                        {
                            Process.Start(new ProcessStartInfo(link.AbsoluteUri) { UseShellExecute = true });
                        }
                    },
                    () =>
                    {
                        return CurrentChannel != null && CurrentChannel.SelectedPost != null;
                    }));
            }
        }

        #endregion

        #region SyncChannelCommand

        public RelayCommand SyncChannelCommand
        {
            get
            {
                return _syncChannelCommand ?? (_syncChannelCommand = new RelayCommand(
                    () =>
                    {
                        // The loading flag is set before the sync request. OnChannelSynched or
                        // IsErrorOnSynchronise clear it when the data source reports back.
                        CurrentChannel.IsLoading = true;
                        ChannelDataSource.Instance.SyncChannel(CurrentChannel.ChannelID);
                    },
                    () =>
                    {
                        // Enabled only for a selected feed, not a folder, and only while the
                        // network is available.
                        return CurrentChannel != null && CurrentChannel.ChannelType == ChannelType.Feed && ChannelDataSource.Instance.IsNetworkAvailable;
                    }));
            }
        }

        #endregion

        #region SyncAllChannelsCommand

        public RelayCommand SyncAllChannelsCommand
        {
            get
            {
                return _syncAllChannelsCommand ?? (_syncAllChannelsCommand = new RelayCommand(
                    () =>
                    {
                        // Same sequence as the refresh timer, but the user starts it, and it needs
                        // the network plus at least one node.
                        SetIsLoadingAll();
                        ChannelDataSource.Instance.SyncAllChannels();
                    },
                    () =>
                    {
                        return HasChannels() && ChannelDataSource.Instance.IsNetworkAvailable;
                    }));
            }
        }

        #endregion

        #region ImportFeeds Command

        public RelayCommand ImportFeedsCommand
        {
            get
            {
                return _importFeedsCommand ?? (_importFeedsCommand = new RelayCommand(
                    () =>
                    {
                        string fileName = String.Empty;

                        // The filter is built as "description|*extension", the format the Windows
                        // Forms file dialogs expect.
                        var result = DisplayMessage.OpenFileDialog(Strings.MainView_ImportFeedsDialogTitle, String.Concat(Strings.OpmlFiles, "|*", Strings.OpmlExtension), ref fileName);

                        if (result == System.Windows.Forms.DialogResult.OK)
                        {
                            try
                            {
                                ImportExport.Import(fileName);

                                DisplayMessage.ShowMessage(
                                    Strings.MainView_ImportFeedsSuccessful,
                                    Strings.ApplicationName,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Information);
                            }
                            catch (ImportExportException ex)
                            {
                                string msg = String.Format(Strings.MainView_ImportFeedsError, ex.Message);

                                if (ex.InnerException != null)
                                    msg += String.Concat("\tInnerException:", ex.InnerException.Message);

                                DisplayMessage.ShowMessage(
                                    msg,
                                    Strings.ApplicationName,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Error);

                                Logger.LogMessage(Strings.LogTypeFatalError, msg);
                            }
                        }
                    }));
            }
        }

        #endregion

        #region ExportFeeds Command

        public RelayCommand ExportFeedsCommand
        {
            get
            {
                return _exportFeedsCommand ?? (_exportFeedsCommand = new RelayCommand(
                    () =>
                    {
                        string fileName = String.Empty;

                        // Uses the same filter as import. A failure is shown with the inner
                        // exception's message appended when there is one, and is logged. Export is
                        // enabled only when the tree has at least one node.
                        var result = DisplayMessage.SaveFileDialog(Strings.MainView_ExportFeedsDialogTitle, String.Concat(Strings.OpmlFiles, "|*", Strings.OpmlExtension), ref fileName);

                        if (result == System.Windows.Forms.DialogResult.OK)
                        {
                            try
                            {
                                ImportExport.Export(fileName);

                                DisplayMessage.ShowMessage(
                                    Strings.MainView_ExportFeedsSuccessful,
                                    Strings.ApplicationName,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Information);

                            }
                            catch (ImportExportException ex)
                            {
                                string msg = String.Format(Strings.MainView_ExportFeedsError, ex.Message);

                                if (ex.InnerException != null)
                                    msg += String.Concat("\tInnerException:", ex.InnerException.Message);

                                DisplayMessage.ShowMessage(
                                    msg,
                                    Strings.ApplicationName,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Error);

                                Logger.LogMessage(Strings.LogTypeFatalError, msg);
                            }
                        }
                    },
                    () =>
                    {
                        return HasChannels();
                    }));
            }
        }

        #endregion

        #region DeleteChannelCommand

        public RelayCommand DeleteChannelCommand
        {
            get
            {
                return _deleteChannelCommand ?? (_deleteChannelCommand = new RelayCommand(
                    () =>
                    {
                        string msg;

                        // The confirmation text depends on whether the current node is a feed or a
                        // folder.
                        if (CurrentChannel.ChannelType == ChannelType.Feed)
                            msg = String.Format(Strings.DeleteFeedConfirmation, CurrentChannel.Title);
                        else
                            msg = String.Format(Strings.DeleteFolderConfirmation, CurrentChannel.Title);

                        var dialogResult = DisplayMessage.ShowMessage(
                            msg, 
                            Strings.ApplicationName, 
                            System.Windows.Forms.MessageBoxButtons.YesNo, 
                            System.Windows.Forms.MessageBoxIcon.Exclamation);

                        if (dialogResult == System.Windows.Forms.DialogResult.Yes)
                        {
                            // The tree is not changed here; OnChannelRemoved takes the node out
                            // when the data source raises ChannelRemoved. Clearing CurrentChannel
                            // afterwards stops other commands from acting on a deleted node.
                            ChannelDataSource.Instance.RemoveChannel(CurrentChannel.ChannelID);

                            CurrentChannel = null;
                        }
                    },
                    () =>
                    {
                        return HasChannels() && CurrentChannel != null;
                    }));
            }
        }

        #endregion

        #region DeleteAllChannelsCommand

        public RelayCommand DeleteAllChannelsCommand
        {
            get
            {
                return _deleteAllChannelsCommand ?? (_deleteAllChannelsCommand = new RelayCommand(
                    () =>
                    {
                        var result = DisplayMessage.ShowMessage(
                            Strings.MainViewModel_DeleteAll,
                            Strings.ApplicationName,
                            System.Windows.Forms.MessageBoxButtons.YesNo,
                            System.Windows.Forms.MessageBoxIcon.Exclamation);

                        if (result == System.Windows.Forms.DialogResult.Yes)
                        {
                            // Unlike single deletes, the view-model tree is cleared here directly,
                            // before the data source removal. The window title is reset because no
                            // channel is current any more.
                            Channels.Clear();
                            CurrentChannel = null;

                            ChannelDataSource.Instance.RemoveAllChannels();
                            Application.Current.MainWindow.Title = Strings.ApplicationName;
                        }
                    },
                    () =>
                    {
                        return HasChannels();
                    }));
            }
        }

        #endregion

        #region CopyLinkCommand

        public RelayCommand CopyLinkCommand
        {
            get
            {
                return _copyLinkCommand ?? (_copyLinkCommand = new RelayCommand(
                    () =>
                    {
                        // CanExecute makes sure the current channel, its selected post and that
                        // post's link are all non-null before this runs.
                        Clipboard.SetText(CurrentChannel.SelectedPost.Link);
                    },
                    () =>
                    {
                        return CurrentChannel != null && CurrentChannel.SelectedPost != null && CurrentChannel.SelectedPost.Link != null;
                    }));
            }
        }

        #endregion

        #region ManageFeedsCommand

        public RelayCommand ManageFeedsCommand
        {
            get
            {
                return _manageFeedsCommand ?? (_manageFeedsCommand = new RelayCommand(
                    () =>
                    {
                        DisplayWindow.ShowManageFeedsView();
                    }));
            }
        }

        #endregion

        #region ViewErrorLogCommand

        public RelayCommand ViewErrorLogCommand
        {
            get
            {
                return _viewErrorLogCommand ?? (_viewErrorLogCommand = new RelayCommand(
                    () =>
                    {
                        // Reading LogFile first creates the log file if it is missing. The shell
                        // then opens it with the program registered for .txt files.
                        Process.Start(new ProcessStartInfo(MainViewModel.LogFile) { UseShellExecute = true });
                    }));
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Static access to the top-level nodes of whichever MainViewModel last loaded or added to
        /// its tree. It is null until one has been constructed.
        /// </summary>
        internal static ObservableCollection<ChannelViewModel> ChannelCollection
        {
            get { return _channelCollection; }
        }
    }
}
