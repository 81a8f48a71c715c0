/*
 * Exposes one post's title, description, link and publication date read-only, plus an IsSelected
 * flag kept only in this view model. The owning ChannelViewModel listens to that flag's change
 * notification to track its selected post.
 */
using GalaSoft.MvvmLight;
using RSSFeedReader.Data.Models;

namespace RSSFeedReader.ViewModels
{
    /// <summary>
    /// A post of a channel as the main window shows it.
    /// </summary>
    public class PostViewModel : ViewModelBase
    {
        private readonly Post _post;
        private bool _isSelected;

        public PostViewModel(Post post)
        {
            _post = post;
        }

        public string Title { get { return _post.Title; } }

        public string Description { get { return _post.Description; } }

        public string Link { get { return _post.Link; } }

        public string PublishedDate { get { return _post.PublishedDate; } }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Setting the same value raises nothing, so the owner is not notified twice.
                if (_isSelected == value) return;
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
