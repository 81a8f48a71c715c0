using System.Windows;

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
            // A feed address on the clipboard is pasted when the dialog is activated.
            Activated += (s, e) =>
            {
                var viewModel = DataContext as RSSFeedReader.ViewModels.AddNewFeedViewModel;
                if (viewModel != null && viewModel.AutoPasteUrlCommand.CanExecute(null))
                    viewModel.AutoPasteUrlCommand.Execute(null);
            };
        }
    }
}
