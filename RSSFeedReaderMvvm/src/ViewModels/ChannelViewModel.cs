/*
 * Shows a Channel read-only to the view, next to a post collection that the caller supplies. It
 * tracks two view flags, selection and loading, and each raises PropertyChanged only when its
 * value changes. The selected post is not stored; it is found by scanning that collection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using RSSFeedReader.Models;

namespace RSSFeedReader.ViewModels
{
    /// <summary>
    /// A channel and its posts as the main view shows them.
    /// </summary>
    public class ChannelViewModel : ViewModelBase
    {
        private readonly Channel _channel;
        /// <summary>
        /// This is supplied by the caller and is not built from the channel's Posts, so its
        /// contents are whatever the caller puts in.
        /// </summary>
        private readonly ObservableCollection<PostViewModel> _posts;
        private bool _isSelected;
        private bool _isLoading;

        public ChannelViewModel(Channel channel, ObservableCollection<PostViewModel> posts)
        {
            _channel = channel;
            _posts = posts;
        }

        public string Title { get { return _channel.Title; } }

        public string Description { get { return _channel.Description; } }

        public string ImageUrl { get { return _channel.ImageUrl; } }

        public string Url { get { return _channel.Url; } }

        public ObservableCollection<PostViewModel> Posts { get { return _posts; } }

        public PostViewModel SelectedPost
        {
            // Returns the first post whose IsSelected is true, or null when none is. This class
            // raises no change notice for SelectedPost, so a binding sees a new value only when it
            // reads the property again.
            get { return _posts.FirstOrDefault(post => post.IsSelected); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (_isLoading == value) return;
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }
    }
}
