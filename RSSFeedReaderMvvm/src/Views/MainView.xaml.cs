/*
 * The main window. It also offers blocking WinForms file dialogs and message boxes, so callers can
 * ask the user for a path or a choice and read back the DialogResult.
 */
using System.Windows;
using System.Windows.Forms;

namespace RSSFeedReader.Views
{
    /// <summary>
    /// The main window: the channels and the posts of the selected one.
    /// </summary>
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// filePath is copied from FileName even when the user cancels, so only the returned
        /// DialogResult tells whether a file was chosen. The using block disposes the dialog after
        /// both values are read.
        /// </summary>
        public DialogResult OpenFileDialog(string title, string filter, out string filePath)
        {
            using (var dialog = new OpenFileDialog { Title = title, Filter = filter })
            {
                var result = dialog.ShowDialog();
                filePath = dialog.FileName;
                return result;
            }
        }

        public DialogResult SaveFileDialog(string title, string filter, out string filePath)
        {
            using (var dialog = new SaveFileDialog { Title = title, Filter = filter })
            {
                var result = dialog.ShowDialog();
                filePath = dialog.FileName;
                return result;
            }
        }

        public DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
