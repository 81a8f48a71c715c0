/*
 * Wraps one channel or folder for the tree. CreateNew mirrors its posts as PostViewModels and
 * builds its children recursively as nested ChannelViewModels. Title writes through to the
 * channel, while the selection, expansion and loading flags live only in the view model. Whenever
 * a post becomes selected, SelectedPost follows it through handlers that CreateNew attaches to
 * existing and later-added posts.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight;
using RSSFeedReader.Data.Models;

namespace RSSFeedReader.ViewModels
{
    /// <summary>
    /// A feed or folder of the tree, with its children and posts.
    /// </summary>
    public class ChannelViewModel : ViewModelBase
    {
        /// <summary>
        /// The other text getters read this channel on each call, so they show its current values.
        /// </summary>
        private readonly Channel _channel;
        private readonly ObservableCollection<ChannelViewModel> _children = new ObservableCollection<ChannelViewModel>();
        private readonly ObservableCollection<PostViewModel> _posts = new ObservableCollection<PostViewModel>();
        private ChannelViewModel _parent;
        private PostViewModel _selectedPost;
        private bool _isSelected;
        private bool _isExpanded;
        private bool _isLoading;

        /// <summary>
        /// Private, so every instance comes from CreateNew, which wires the post handlers.
        /// </summary>
        private ChannelViewModel(Channel channel)
        {
            _channel = channel;
        }

        /// <summary>Builds the view model of a channel, its posts and, below it, its children.</summary>
        public static ChannelViewModel CreateNew(Channel channel)
        {
            var viewModel = new ChannelViewModel(channel);
            channel.Posts.ForEach(post => viewModel.Posts.Add(new PostViewModel(post)));
            foreach (var child in channel.Children)
            {
                var childViewModel = CreateNew(child);
                // Parent links let code walk up from a child; top-level view models keep a null
                // Parent.
                childViewModel.Parent = viewModel;
                viewModel.Children.Add(childViewModel);
            }
            // Posts added later get the handler here; removed posts keep theirs, since only
            // NewItems is looked at.
            viewModel.Posts.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (PostViewModel post in e.NewItems)
                        post.PropertyChanged += viewModel.OnPostPropertyChanged;
            };
            // The posts copied above were added before the CollectionChanged handler existed, so
            // they are hooked here one by one.
            foreach (var post in viewModel.Posts)
                post.PropertyChanged += viewModel.OnPostPropertyChanged;
            return viewModel;
        }

        public Guid ChannelID { get { return _channel.ChannelID; } }

        public string Title
        {
            get { return _channel.Title; }
            set
            {
                // Setting an equal value raises no PropertyChanged; the same guard holds for the
                // flag setters below.
                if (_channel.Title == value) return;
                _channel.Title = value;
                RaisePropertyChanged("Title");
            }
        }

        public string Url { get { return _channel.Url; } }

        public string ImageUrl { get { return _channel.ImageUrl; } }

        public string Link { get { return _channel.Link; } }

        public string Description { get { return _channel.Description; } }

        public ChannelType ChannelType { get { return _channel.ChannelType; } }

        public ObservableCollection<ChannelViewModel> Children { get { return _children; } }

        public ObservableCollection<PostViewModel> Posts { get { return _posts; } }

        public ChannelViewModel Parent
        {
            get { return _parent; }
            // Unlike the other setters, Parent raises PropertyChanged even when set to the same
            // value.
            set { _parent = value; RaisePropertyChanged("Parent"); }
        }

        public PostViewModel SelectedPost
        {
            get { return _selectedPost; }
            set
            {
                if (_selectedPost == value) return;
                _selectedPost = value;
                RaisePropertyChanged("SelectedPost");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value) return;
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (_isLoading == value) return;
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        private void OnPostPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var post = (PostViewModel)sender;
            // Only a post turning selected moves SelectedPost; deselecting a post leaves
            // SelectedPost on it until another post is selected.
            if (e.PropertyName == "IsSelected" && post.IsSelected)
                SelectedPost = post;
        }
    }
}
