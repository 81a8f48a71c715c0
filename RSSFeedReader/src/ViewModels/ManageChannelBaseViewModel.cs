/*
 * Maintains a tree of ChannelViewModel nodes mirroring ChannelDataSource.Instance for the
 * channel-management dialogs. Initialize builds a synthetic "Feeds" folder as the first entry of
 * Channels, places one view model per data-source channel under it, and attaches a selection
 * handler so the selected node becomes CurrentChannel. The commands act on CurrentChannel and call
 * into the data source or open other windows. The data source's ChannelFolderAdded, ChannelAdded,
 * ChannelMovedToFolder and ChannelMoved events drive handlers that reshape the tree to match. A
 * node with a null Parent sits in Channels beside the root. GetChannelFolders lets subclasses
 * strip feeds so that only folders remain.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using RSSFeedReader.Resources;
using RSSFeedReader.Controls;
using RSSFeedReader.Data.Models;

namespace RSSFeedReader.ViewModels
{
    public abstract class ManageChannelBaseViewModel : MyViewModelBase
    {
        #region Fields

        /// <summary>
        /// Top-level nodes; at first this holds only the root, but move handlers can add nodes
        /// beside it with a null Parent.
        /// </summary>
        ObservableCollection<ChannelViewModel> _channels;
        /// <summary>
        /// Synthetic folder built from a Channel that is never added to the data source; delete and
        /// move are disabled while it is selected.
        /// </summary>
        ChannelViewModel _rootChannelViewModel;
        /// <summary>
        /// Assigned by OnChannelViewModelPropertyChanged when a node is selected; null until then.
        /// </summary>
        ChannelViewModel _currentChannel;
        RelayCommand _addNewFeedCommand;
        RelayCommand _newFolderCommand;
        RelayCommand _deleteChannelCommand;
        RelayCommand _moveToFolderCommand;
        RelayCommand _okCommand;

        #endregion

        #region Members

        public static string ChannelDragDropCompleted = "ChannelDragDropCompleted";

        #endregion

        #region Constructor

        /// <summary>
        /// Runs Initialize from the base constructor, so a derived constructor body already sees
        /// the full tree.
        /// </summary>
        public ManageChannelBaseViewModel()
        {
            Initialize();
        }

        #endregion

        #region Properties

        public ObservableCollection<ChannelViewModel> Channels { get { return _channels; } }
        public ChannelViewModel CurrentChannel
        {
            get { return _currentChannel; }
            set
            {
                if (_currentChannel == value)
                    return;

                _currentChannel = value;

                RaisePropertyChanged("CurrentChannel");
            }
        }

        #endregion

        #region Commands

        public RelayCommand AddNewFeedCommand
        {
            get
            {
                // Opening the add-feed window is allowed only while the data source reports a
                // network connection.
                return _addNewFeedCommand ?? (_addNewFeedCommand = new RelayCommand(
                () => DisplayWindow.ShowAddNewFeedView(),
                () => ChannelDataSource.Instance.IsNetworkAvailable
                    ));
            }
        }

        public RelayCommand NewFolderCommand
        {
            get
            {
                return _newFolderCommand ?? (_newFolderCommand = new RelayCommand(() =>
                {
                    // With no selection or the root selected, the folder window opens without a
                    // parent. Any other selected node, folder or feed, is looked up by ChannelID
                    // in the data source and passed as the parent.
                    if (_currentChannel == null ||
                    _currentChannel == _rootChannelViewModel)
                    {
                        DisplayWindow.ShowAddNewFolderView();
                    }
                    else
                    {
                        DisplayWindow.ShowAddNewFolderView(ChannelDataSource.Instance.FindChannelById(_currentChannel.ChannelID));
                    }
                }
                ));
            }
        }

        public RelayCommand DeleteChannelCommand
        {
            get
            {
                return _deleteChannelCommand ?? (_deleteChannelCommand = new RelayCommand(() =>
                {
                    string message;

                    // The can-execute check keeps the root and null out. A node with no Parent
                    // sits in Channels beside the root.
                    if (_currentChannel.ChannelType == ChannelType.Feed)
                    {
                        message = String.Format(Strings.DeleteFeedConfirmation, _currentChannel.Title);
                    }
                    else
                    {
                        message = String.Format(Strings.DeleteFolderConfirmation, _currentChannel.Title);
                    }

                    // Only a Yes answer removes anything: the data source is updated by ChannelID
                    // first, then the node is detached from its parent's Children or, if it has no
                    // Parent, from the top-level collection.
                    DialogResult result = DisplayMessage.ShowMessage(message, Strings.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                    if (result == DialogResult.Yes)
                    {
                        ChannelDataSource.Instance.RemoveChannel(_currentChannel.ChannelID);
                        if (_currentChannel.Parent != null)
                            _currentChannel.Parent.Children.Remove(_currentChannel);
                        else
                            _channels.Remove(_currentChannel);
                    }
                }, () => _currentChannel != _rootChannelViewModel && _currentChannel != null
                ));
            }
        }

        public RelayCommand MoveToFolderCommand
        {
            get
            {
                return _moveToFolderCommand ?? (_moveToFolderCommand = new RelayCommand(() =>
                {
                    // Hands the selected node to the move dialog; like delete, this is disabled
                    // for the root and when nothing is selected.
                    DisplayWindow.ShowMoveToFolderView(_currentChannel);
                },
                    () => _currentChannel != _rootChannelViewModel && _currentChannel != null
                ));
            }
        }

        /// <summary>
        /// Virtual so that a subclass can replace the plain close with its own action, as
        /// MoveToFolderViewModel does.
        /// </summary>
        public virtual RelayCommand OkCommand
        {
            get
            {
                return _okCommand ?? (_okCommand = new RelayCommand(() => 
                {
                    OnRequestClose();
                }));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Prunes the tree in place to folders only. A data-source feed is removed from the root's
        /// children, and the subtree of each folder is stripped of feeds by
        /// GetChannelFoldersChildren. The same collection is returned, so Channels itself loses the
        /// feeds.
        /// </summary>
        protected ObservableCollection<ChannelViewModel> GetChannelFolders()
        {
            foreach (Channel channel in ChannelDataSource.Instance.Channels)
            {
                if (channel.ChannelType == ChannelType.Feed)
                {
                    // ToList hands the lookup a snapshot of the top level instead of the live
                    // collection.
                    _rootChannelViewModel.Children.Remove(Common.FindChannelViewModelById(channel.ChannelID, Channels.ToList()));
                    continue;
                }
                GetChannelFoldersChildren(Common.FindChannelViewModelById(channel.ChannelID, Channels.ToList()));
            }
            return _channels;
        }

        private void Initialize()
        {
            _channels = new ObservableCollection<ChannelViewModel>();

            // Each handler attached here has a matching removal in Cleanup.
            ChannelDataSource.Instance.ChannelFolderAdded += OnChannelFolderAdded;
            ChannelDataSource.Instance.ChannelAdded += OnChannelAdded;
            ChannelDataSource.Instance.ChannelMovedToFolder += OnMoveToFolder;
            ChannelDataSource.Instance.ChannelMoved += OnChannelMoved;
            _rootChannelViewModel = ChannelViewModel.CreateNew(new Channel { Title = "Feeds", ChannelType = ChannelType.Folder });
            // The root is wired here because InitializeChannelViewModel runs only on nodes built
            // from data-source channels.
            _rootChannelViewModel.PropertyChanged += OnChannelViewModelPropertyChanged;
            _channels.Add(_rootChannelViewModel);

            // Each data-source channel becomes a direct child of the root, and any Children
            // already on the new node are wired for selection by InitializeChannelViewModel.
            foreach (Channel channel in ChannelDataSource.Instance.Channels)
            {
                ChannelViewModel channelViewModel = ChannelViewModel.CreateNew(channel);

                InitializeChannelViewModel(channelViewModel);

                _rootChannelViewModel.Children.Add(channelViewModel);
                channelViewModel.Parent = _rootChannelViewModel;
            }
            // Expanding the root shows its children when the tree first appears.
            _rootChannelViewModel.IsExpanded = true;
        }

        /// <summary>
        /// Called when the view closes, so the data source no longer holds this instance.
        /// </summary>
        public override void Cleanup()
        {
            ChannelDataSource.Instance.ChannelFolderAdded -= OnChannelFolderAdded;
            ChannelDataSource.Instance.ChannelAdded -= OnChannelAdded;
            ChannelDataSource.Instance.ChannelMovedToFolder -= OnMoveToFolder;
            ChannelDataSource.Instance.ChannelMoved -= OnChannelMoved;
            base.Cleanup();
        }

        /// <summary>
        /// Attaches the selection handler to the node and, recursively, to every descendant, so
        /// selecting a node at any depth updates CurrentChannel.
        /// </summary>
        private void InitializeChannelViewModel(ChannelViewModel channelViewModel)
        {
            channelViewModel.PropertyChanged += OnChannelViewModelPropertyChanged;
            foreach (ChannelViewModel child in channelViewModel.Children)
            {
                child.PropertyChanged += OnChannelViewModelPropertyChanged;
                InitializeChannelViewModel(child);
            }
        }

        /// <summary>
        /// Removes feed children at every depth below the given folder, descending into folder
        /// children first. Feeds are collected and removed after the loop because changing an
        /// ObservableCollection while enumerating it throws.
        /// </summary>
        private void GetChannelFoldersChildren(ChannelViewModel channelViewModel)
        {
            List<ChannelViewModel> feedsToRemove = new List<ChannelViewModel>();
            foreach (var item in channelViewModel.Children)
            {
                if (item.ChannelType == ChannelType.Feed)
                {
                    feedsToRemove.Add(item);
                    continue;
                }
                GetChannelFoldersChildren(item);
            }
            foreach (var item in feedsToRemove)
            {
                channelViewModel.Children.Remove(item);
            }
        }

        /// <summary>
        /// A folder event with no parent places the new node under the root; otherwise the parent
        /// view model is found by ChannelID and the node is appended to its children. Both branches
        /// set Parent and wire selection before adding.
        /// </summary>
        private void OnChannelFolderAdded(object sender, ChannelFolderAddedEventArgs e)
        {
            ChannelViewModel newChannelFolderViewModel;
            if (e.Parent == null)
            {
                newChannelFolderViewModel = ChannelViewModel.CreateNew(e.NewFolder);
                newChannelFolderViewModel.Parent = _rootChannelViewModel;
                InitializeChannelViewModel(newChannelFolderViewModel);
                _rootChannelViewModel.Children.Add(newChannelFolderViewModel);
            }
            else
            {
                ChannelViewModel parent = Common.FindChannelViewModelById(e.Parent.ChannelID, Channels.ToList());
                newChannelFolderViewModel = ChannelViewModel.CreateNew(e.NewFolder);
                newChannelFolderViewModel.Parent = parent;

                InitializeChannelViewModel(newChannelFolderViewModel);
                parent.Children.Add(newChannelFolderViewModel);
            }
        }

        private void OnChannelViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is always a ChannelViewModel, because this handler is attached only to
            // ChannelViewModel nodes.
            ChannelViewModel channelViewModel = sender as ChannelViewModel;

            if (e.PropertyName == "IsSelected" && channelViewModel.IsSelected)
            {
                // Writes the field directly, so no CurrentChannel change notification is raised.
                // Only the node that becomes selected is taken; the tree deselects the old one
                // after selecting the new one.
                this._currentChannel = channelViewModel;
            }
        }

        private void OnChannelAdded(object sender, ChannelAddedEventArgs e)
        {
            // A failed add, shown by a non-null Error, leaves the tree unchanged; a successful one
            // always appends the channel to the root's children.
            if (e.Error != null) return;


            ChannelViewModel channelViewModel = ChannelViewModel.CreateNew(e.NewChannel);
            channelViewModel.Parent = _rootChannelViewModel;
            InitializeChannelViewModel(channelViewModel);
            _rootChannelViewModel.Children.Add(channelViewModel);
        }

        /// <summary>
        /// Mirrors a data-source move into a folder. A channel with no node is ignored. If the node
        /// has a parent and the destination node exists, it moves from that parent into the
        /// destination. If the node is top-level, it moves from Channels into the destination. If
        /// there is no destination node, it moves to the top level beside the root with a null
        /// Parent. In both destination cases the destination is expanded.
        /// </summary>
        private void OnMoveToFolder(object sender, ChannelMovedToFolderEventArgs e)
        {
            ChannelViewModel channelToMoveViewModel = null;
            ChannelViewModel destinationFolderViewModel = null;

            channelToMoveViewModel = Common.FindChannelViewModelById(e.ChannelToMove.ChannelID, _channels.ToList());
            if (channelToMoveViewModel == null) return;

            if (e.DestinationFolder != null)
                destinationFolderViewModel = Common.FindChannelViewModelById(e.DestinationFolder.ChannelID, _channels.ToList());

            if (channelToMoveViewModel.Parent != null && destinationFolderViewModel != null)
            {
                ChannelViewModel channelParent = Common.FindChannelViewModelById(channelToMoveViewModel.Parent.ChannelID, _channels.ToList());
                channelParent.Children.Remove(channelToMoveViewModel);
                destinationFolderViewModel.Children.Add(channelToMoveViewModel);
                channelToMoveViewModel.Parent = destinationFolderViewModel;
                destinationFolderViewModel.IsExpanded = true;
            }
            else if (destinationFolderViewModel != null)
            {
                Channels.Remove(channelToMoveViewModel);
                destinationFolderViewModel.Children.Add(channelToMoveViewModel);
                channelToMoveViewModel.Parent = destinationFolderViewModel;
                destinationFolderViewModel.IsExpanded = true;
            }
            else
            {
                // The node is detached from wherever it currently sits before being appended to
                // the top level, so it never appears twice.
                ChannelViewModel channelParent = channelToMoveViewModel.Parent == null ? null : Common.FindChannelViewModelById(channelToMoveViewModel.Parent.ChannelID, _channels.ToList());
                if (channelParent != null)
                    channelParent.Children.Remove(channelToMoveViewModel);
                else
                    Channels.Remove(channelToMoveViewModel);
                channelToMoveViewModel.Parent = null;
                Channels.Add(channelToMoveViewModel);
            }
        }

        /// <summary>
        /// Turns a drop into a data-source move. A ChannelViewModel target passes its ChannelID. A
        /// MainViewModel or ManageFeedsViewModel target passes Guid.Empty. Any other target is
        /// ignored.
        /// </summary>
        private void OnChannelDragDropCompleted(MyTreeViewDragEventArgs e)
        {
            if (e.Destination is ChannelViewModel)
            {
                ChannelDataSource.Instance.MoveChannel(e.Source.ChannelID, ((ChannelViewModel)e.Destination).ChannelID);
            }
            else if (e.Destination is MainViewModel ||
                e.Destination is ManageFeedsViewModel)
            {
                ChannelDataSource.Instance.MoveChannel(e.Source.ChannelID, Guid.Empty);
            }
        }


        /// <summary>
        /// Reorders the tree after the data source moves one channel next to another. Both nodes
        /// and their parents are looked up by ChannelID, and a null parent means the node is in
        /// Channels. The branch depends on which parents exist. In each branch, a last target gets
        /// the node appended after it, a first target gets it inserted at index 0, and otherwise
        /// the node goes at the target's index taken before removal, plus one when the node changes
        /// level.
        /// </summary>
        private void OnChannelMoved(object sender, ChannelMovedEventArgs e)
        {
            ChannelViewModel channelToMoveViewModel, channelParentOfChannelToMove,
                channelToMoveToViewModel, parentOfChannelToMoveTo;
            int indexOfDestinationChannel = -1;

            //Find the ChannelViewModel of the channel to move and the ChannelViewModel of 
            //its parent.
            channelToMoveViewModel = Common.FindChannelViewModelById(e.ChannelToMove.ChannelID, _channels.ToList());
            if (channelToMoveViewModel == null) return;
            channelParentOfChannelToMove = channelToMoveViewModel.Parent == null
                ? null
                : Common.FindChannelViewModelById(channelToMoveViewModel.Parent.ChannelID, _channels.ToList());

            //If the IChannel passed in was null, just move the ChannelViewModel to the root.
            if (e.ChannelToMoveTo == null)
            {
                if (channelParentOfChannelToMove != null)
                    channelParentOfChannelToMove.Children.Remove(channelToMoveViewModel);
                else
                    _channels.Remove(channelToMoveViewModel);
                // A null target channel sends the node to the end of the top level, whatever its
                // previous place.
                channelToMoveViewModel.Parent = null;
                _channels.Add(channelToMoveViewModel);
                return;
            }

            //Otherwise, find the ChannelViewModel of the channel to move to and its parent.
            channelToMoveToViewModel = Common.FindChannelViewModelById(e.ChannelToMoveTo.ChannelID, _channels.ToList());
            parentOfChannelToMoveTo = channelToMoveToViewModel.Parent == null
                ? null
                : Common.FindChannelViewModelById(channelToMoveToViewModel.Parent.ChannelID, _channels.ToList());

            //If both the parents are not null, carry out move operation.
            if (channelParentOfChannelToMove != null && parentOfChannelToMoveTo != null)
            {
                // The target's index is taken before anything is removed; the same-parent branch
                // below depends on that.
                indexOfDestinationChannel = parentOfChannelToMoveTo.Children.IndexOf(channelToMoveToViewModel);
                //Both the channels have the same parent.
                if (channelParentOfChannelToMove == parentOfChannelToMoveTo)
                {
                    // Appending after a last target and inserting at 0 for a first target keep the
                    // node beside the target at both ends of the list.
                    if (channelToMoveToViewModel == parentOfChannelToMoveTo.Children.Last())
                    {
                        channelParentOfChannelToMove.Children.Remove(channelToMoveViewModel);
                        parentOfChannelToMoveTo.Children.Add(channelToMoveViewModel);
                    }
                    else if (channelToMoveToViewModel == parentOfChannelToMoveTo.Children.First())
                    {
                        channelParentOfChannelToMove.Children.Remove(channelToMoveViewModel);
                        parentOfChannelToMoveTo.Children.Insert(0, channelToMoveViewModel);
                    }
                    else
                    {
                        // Example with children [A,B,C,D], moving A onto C: the index of C is 2,
                        // removing A gives [B,C,D], and inserting at 2 gives [B,C,A,D], after C;
                        // moving D onto B instead gives [A,D,B,C], before B.
                        channelParentOfChannelToMove.Children.Remove(channelToMoveViewModel);
                        parentOfChannelToMoveTo.Children.Insert(indexOfDestinationChannel, channelToMoveViewModel);
                    }
                    channelToMoveViewModel.Parent = parentOfChannelToMoveTo;
                }
                else
                {
                    // The target's list is untouched by this removal, so the index taken earlier
                    // stays valid: with [X,Y,Z] and target Y at 1, the result is [X,M,Y,Z].
                    channelParentOfChannelToMove.Children.Remove(channelToMoveViewModel);

                    if (channelToMoveToViewModel == parentOfChannelToMoveTo.Children.Last())
                    {
                        parentOfChannelToMoveTo.Children.Add(channelToMoveViewModel);
                    }
                    else if (channelToMoveToViewModel == parentOfChannelToMoveTo.Children.First())
                    {
                        parentOfChannelToMoveTo.Children.Insert(0, channelToMoveViewModel);
                    }
                    else
                    {
                        parentOfChannelToMoveTo.Children.Insert(indexOfDestinationChannel, channelToMoveViewModel);
                    }
                    channelToMoveViewModel.Parent = parentOfChannelToMoveTo;
                }
            }
            else if (channelParentOfChannelToMove == null && parentOfChannelToMoveTo != null)
            {
                indexOfDestinationChannel = parentOfChannelToMoveTo.Children.IndexOf(channelToMoveToViewModel);
                _channels.Remove(channelToMoveViewModel);
                if (channelToMoveToViewModel == parentOfChannelToMoveTo.Children.Last())
                {
                    parentOfChannelToMoveTo.Children.Add(channelToMoveViewModel);
                }
                else if (channelToMoveToViewModel == parentOfChannelToMoveTo.Children.First())
                {
                    parentOfChannelToMoveTo.Children.Insert(0, channelToMoveViewModel);
                }
                else
                {
                    // Here the node lands after the target: with [X,Y,Z] and target Y, the result
                    // is [X,Y,M,Z].
                    parentOfChannelToMoveTo.Children.Insert(indexOfDestinationChannel + 1, channelToMoveViewModel);
                }
                channelToMoveViewModel.Parent = parentOfChannelToMoveTo;
            }
            //handles move from folder to root.
            else if (channelParentOfChannelToMove != null && parentOfChannelToMoveTo == null)
            {
                // The index is taken before the node leaves its folder; the top-level list is not
                // affected by that removal.
                indexOfDestinationChannel = _channels.IndexOf(channelToMoveToViewModel);
                channelParentOfChannelToMove.Children.Remove(channelToMoveViewModel);
                if (channelToMoveToViewModel == _channels.Last())
                {
                    _channels.Add(channelToMoveViewModel);
                }
                else if (channelToMoveToViewModel == _channels.First())
                {
                    _channels.Insert(0, channelToMoveViewModel);
                }
                else
                {
                    // As with entering a folder, the node lands just after the target in the
                    // top-level list.
                    _channels.Insert(indexOfDestinationChannel + 1, channelToMoveViewModel);
                }
                channelToMoveViewModel.Parent = null;
            }
            else if (channelParentOfChannelToMove == null && parentOfChannelToMoveTo == null)
            {
                indexOfDestinationChannel = _channels.IndexOf(channelToMoveToViewModel);
                if (channelToMoveToViewModel == _channels.Last())
                {
                    _channels.Remove(channelToMoveViewModel);
                    _channels.Add(channelToMoveViewModel);
                }
                else if (channelToMoveToViewModel == _channels.First())
                {
                    _channels.Remove(channelToMoveViewModel);
                    _channels.Insert(0, channelToMoveViewModel);
                }
                else
                {
                    _channels.Remove(channelToMoveViewModel);
                    _channels.Insert(indexOfDestinationChannel, channelToMoveViewModel);
                }
                // Both nodes are top-level here, so Parent is set to null.
                channelToMoveViewModel.Parent = parentOfChannelToMoveTo;
            }
            else
            {
                Logger.LogMessage(Strings.LogTypeFatalError, "Unable to move channel");
            }
        }

        #endregion
    }
}
