/*
 * Starts the application by setting the default WPF language to the current culture, building the
 * main view with its view model, and subscribing to a feed URL passed on the command line.
 * Unhandled dispatcher exceptions are shown in an error dialog rather than ending the process.
 */
using System.Windows;
using RSSFeedReader.ViewModels;
using RSSFeedReader.Models;
using RSSFeedReader.Views;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Threading;
using System.Windows.Markup;

namespace RSSFeedReader
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Overriding this metadata makes bindings format dates and numbers in the user's
            // culture instead of the default en-US.
            FrameworkElement.LanguageProperty.OverrideMetadata(
             typeof(FrameworkElement),
             new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
            base.OnStartup(e);
        }

        private void OnStartup(object sender, StartupEventArgs e)
        {
            MainView view = new MainView();
            MainViewModel viewModel = new MainViewModel(view);
            view.DataContext = viewModel;

            view.Show();

            if (e.Args.Length > 0)
            {
                string url = e.Args[0];
                url = url.Replace("feed:", "http:");
                // The check stops a second copy of the channel from being added when the same URL
                // is passed again.
                if (!ChannelDataSource.Instance.ContainsChannel(url))
                    ChannelDataSource.Instance.AddChannel(url);
            }
        }

        private void App_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("An error occured message: ");
            builder.AppendLine(e.Exception.Message);
            if (e.Exception.InnerException != null)
                builder.AppendLine(e.Exception.InnerException.Message);
            builder.AppendLine("\nStack trace: ");
            builder.AppendLine(e.Exception.StackTrace);
            MessageBox.Show(builder.ToString(), "Error");
            // Marking the exception handled keeps the application running after the dialog closes.
            e.Handled = true;
        }

    }
}
