using RSSFeedReader.Controls;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace RSSFeedReader.Views {
    /// <summary>
    /// AddNewFeedView
    /// </summary>
    public partial class AddNewFeedView : System.Windows.Window
    { 
        public AddNewFeedView()
        {
            InitializeComponent();
            _feedUrlTextBox.Focus();
        }
    }
}
