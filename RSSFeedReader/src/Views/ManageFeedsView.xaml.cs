using System.Windows;

namespace RSSFeedReader.Views
{
    /// <summary>
    /// The Manage feeds dialog.
    /// </summary>
    public partial class ManageFeedsView : Window
    {
        public ManageFeedsView()
        {
            InitializeComponent();
        }
    }
}
