using System.Windows.Forms;

namespace RSSFeedReader.Services
{
    /// <summary>
    /// Shows messages and file dialogs to the user.
    /// </summary>
    public interface IDisplayMessageService
    {
        DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);

        DialogResult OpenFileDialog(string title, string filter, ref string fileName);

        DialogResult SaveFileDialog(string title, string filter, ref string fileName);
    }
}
