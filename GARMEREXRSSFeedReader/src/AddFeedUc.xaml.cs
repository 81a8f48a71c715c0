/*
 * Code-behind of the add-feed dialog: the add command closes the dialog with a true result only
 * when the trimmed address is not empty, and the paste command copies any clipboard text into the
 * address box.
 */
using System.Windows;
using System.Windows.Input;
using GARMEREX.RSSFeedReader.Properties;

namespace GARMEREX.RSSFeedReader
{
    /// <summary>
    /// Dialog asking for the address of a feed to add.
    /// </summary>
    public partial class AddFeedUc
    {
        public AddFeedUc()
        {
            InitializeComponent();
        }

        /// <summary>The address typed in.</summary>
        public string InputText
        {
            get { return FeedUri.Text.Trim(); }
        }

        private void DoAddFeed(object sender, ExecutedRoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(InputText))
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.AddFeedIsEmpty, Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return;
            }
            // Setting DialogResult on a window shown with ShowDialog closes it, and InputText then
            // holds the trimmed address.
            DialogResult = true;
        }

        private void DoAutoAddFeedUri(object sender, ExecutedRoutedEventArgs e)
        {
            if (Clipboard.ContainsText())
                FeedUri.Text = Clipboard.GetText();
        }
    }
}
