using System.Windows;

namespace RSSFeedReader.Views
{
    /// <summary>
    /// The Move to folder dialog: picks the folder a feed goes to.
    /// </summary>
    public partial class MoveToFolderView : Window
    {
        public MoveToFolderView()
        {
            InitializeComponent();
        }
    }
}
