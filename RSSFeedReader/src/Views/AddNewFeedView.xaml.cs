using System.Windows;
using RSSFeedReader.ViewModels;

namespace RSSFeedReader.Views
{
    /// <summary>
    /// The Add new feed dialog; a feed address on the clipboard is pasted when it opens.
    /// </summary>
    public partial class AddNewFeedView : Window
    {
        public AddNewFeedView()
        {
            InitializeComponent();
            Activated += (s, e) =>
            {
                var viewModel = DataContext as AddNewFeedViewModel;
                if (viewModel != null && viewModel.AutoPasteUrlCommand.CanExecute(null))
                    viewModel.AutoPasteUrlCommand.Execute(null);
            };
        }
    }
}
