using System.Windows.Controls;

namespace RSSFeedReader.Views
{
    /// <summary>
    /// Interaction logic for ChannelView.xaml
    /// </summary>
    public partial class ChannelView : UserControl
    {
        /// <summary>
        /// The code-behind only loads the markup.
        /// </summary>
        public ChannelView()
        {
            InitializeComponent();
        }

        
    }
}
