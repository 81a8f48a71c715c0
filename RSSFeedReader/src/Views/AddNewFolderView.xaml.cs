using System.Windows;

namespace RSSFeedReader.Views
{
    /// <summary>
    /// The Create New Folder dialog.
    /// </summary>
    public partial class AddNewFolderView : Window
    {
        public AddNewFolderView()
        {
            InitializeComponent();
        }
    }
}
