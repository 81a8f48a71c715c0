/*
 * Starts the program by wiring the main view to its view model, and implements the logging,
 * message and dialog services on the application object. Every dialog goes through ShowDialog. It
 * sets the view model as data context, picks an owner and closes the window when the view model
 * asks. Once the modal loop returns, it cleans the view model up.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using RSSFeedReader.Data.Models;
using RSSFeedReader.Services;
using RSSFeedReader.ViewModels;
using RSSFeedReader.Views;

namespace RSSFeedReader
{
    /// <summary>
    /// The program: opens the main window and serves the view models' logging, messages and dialogs.
    /// </summary>
    public partial class App : System.Windows.Application, ILoggerService, IDisplayMessageService, IDisplayWindowService
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            var view = new MainView();
            MainWindow = view;
            var viewModel = new MainViewModel();
            // RequestClose from the view model closes the main window, so the view model needs no
            // reference to it.
            viewModel.RequestClose += (s, a) => view.Close();
            view.DataContext = viewModel;
            view.Show();
        }

        public void LogMessage(string type, string message)
        {
            // Each call appends one line, for example the current time, then "Warning: text", then
            // a newline.
            File.AppendAllText(MainViewModel.LogFile, String.Format("{0} {1}: {2}{3}", DateTime.Now, type, message, Environment.NewLine));
        }

        public DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon);
        }

        public DialogResult OpenFileDialog(string title, string filter, ref string fileName)
        {
            using (var dialog = new OpenFileDialog { Title = title, Filter = filter, FileName = fileName })
            {
                var result = dialog.ShowDialog();
                // fileName is written back whatever the result, so after Cancel it holds the
                // dialog's name and must be read together with the returned DialogResult.
                fileName = dialog.FileName;
                return result;
            }
        }

        public DialogResult SaveFileDialog(string title, string filter, ref string fileName)
        {
            using (var dialog = new SaveFileDialog { Title = title, Filter = filter, FileName = fileName })
            {
                var result = dialog.ShowDialog();
                fileName = dialog.FileName;
                return result;
            }
        }

        public void ShowAddNewFeedView()
        {
            ShowDialog(new AddNewFeedView(), new AddNewFeedViewModel());
        }

        public void ShowAddNewFolderView()
        {
            // A null parent puts the new folder at the root.
            ShowAddNewFolderView(null);
        }

        public void ShowAddNewFolderView(Channel parent)
        {
            ShowDialog(new AddNewFolderView(), new AddNewFolderViewModel(parent));
        }

        public void ShowMoveToFolderView(ChannelViewModel channelViewModel)
        {
            ShowDialog(new MoveToFolderView(), new MoveToFolderViewModel(channelViewModel));
        }

        public void ShowManageFeedsView()
        {
            ShowDialog(new ManageFeedsView(), new ManageFeedsViewModel());
        }

        /// <summary>Shows a dialog over the active window, closes it on the view model's RequestClose and cleans the view model up.</summary>
        private void ShowDialog(Window view, MyViewModelBase viewModel)
        {
            view.DataContext = viewModel;
            // When more than the main window is open, the active window owns the dialog, so a
            // dialog opened from another dialog stays above it.
            view.Owner = Windows.Count > 1 ? GetActiveWindow() : MainWindow;
            viewModel.RequestClose += (s, e) => view.Close();
            view.ShowDialog();
            // ShowDialog blocks until the window closes, so Cleanup runs only after the dialog is
            // gone.
            viewModel.Cleanup();
        }

        private Window GetActiveWindow()
        {
            foreach (Window window in Windows)
                if (window.IsActive)
                    return window;
            return MainWindow;
        }
    }
}
