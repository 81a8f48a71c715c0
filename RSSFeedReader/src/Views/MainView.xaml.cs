using System.Windows;

namespace RSSFeedReader.Views
{
    /// <summary>
    /// The main window: the tree of feeds and folders, the posts of the current one and the selected post.
    /// </summary>
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
