/*
 * Runs the main window of an RSS reader around one RSSFeed instance that loads saved channels at
 * start, downloads channels and their items, and saves them on close. Menu and command handlers
 * add, import, export, reload and delete channels. Adding and reloading only start downloads, and
 * the results come back through the DownLoadFeedCompleted and DownLoadItemFeedCompleted events.
 * The tree named Feeds gets its source from whichever completion handler first succeeds. Reloads
 * show a placeholder item titled with the ReloadingFeeds resource text until the item download
 * replaces the list, and errors are reported in message boxes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;
using GARMEREX.RSSFeedReader.Properties;
using GARMEREX.RSSFeedReaderLib;

namespace GARMEREX.RSSFeedReader
{
    using System.Windows;

    /// <summary>
    /// Recups et affiche les feeds RSS dans un WebBrowser
    /// </summary>
    public partial class MainApplication 
	{     
        #region Private Members
		/// <summary>
		/// Dialog for entering a new feed address; it is recreated on every New command and read
		/// only after it closes with true.
		/// </summary>
		AddFeedUc AddFeedControl = null;
        /// <summary>
        /// Owns the channel collection; handlers change channels through this field rather than
        /// through the tree.
        /// </summary>
        RSSFeed _handleFeeds;
        #endregion

        #region Constructeurs

        public MainApplication()
		{
			InitializeComponent();
            
            _handleFeeds = new RSSFeed();
            // Saved channels are loaded first. CleanFeedItems is passed the placeholder title that
            // StartReloadChannelFeedItems inserts, and it runs before any reload here adds new
            // placeholders.
            _handleFeeds.Load();
            _handleFeeds.CleanFeedItems(Properties.Resources.ReloadingFeeds);

            // Subscribing before ReloadFeeds runs lets these handlers receive the completions of
            // the reloads it starts.
            _handleFeeds.DownLoadFeedCompleted +=
                    DownLoadFeedCompleted;
            _handleFeeds.DownLoadItemFeedCompleted += DownLoadItemFeedCompleted;
            Closed += MainApplicationClosed;
            // The tree stays unbound until a completion handler assigns its source.
            Feeds.ItemsSource = null;

            // With no saved channels nothing is reloaded, and the tree stays unbound until a
            // channel download succeeds.
            if (_handleFeeds.Channels.Count > 0)
            {
                ReloadFeeds(_handleFeeds.Channels);                
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Ignores null or empty input; otherwise it starts a channel download whose result arrives
        /// in DownLoadFeedCompleted.
        /// </summary>
        private void GetFeedItems(string feedChannel)
        {
            if (!string.IsNullOrEmpty(feedChannel))
                _handleFeeds.DownLoadFeed(RSSFeed.ConvertToUri(feedChannel));
        }

        /// <summary>
        /// Only starts the item downloads; their results arrive later in DownLoadItemFeedCompleted.
        /// </summary>
        private void ReloadFeeds(
                ChannelFeedCollection channelFeedCollection)
        {
            foreach (ChannelFeed channel in channelFeedCollection)
            {
                StartReloadChannelFeedItems(channel);                  
            }
        }

        /// <summary>
        /// Récupère le ChannelFeed actif
        /// </summary>
        private ChannelFeed GetChannelFeedSelected(ChannelFeed channelFeedToRetrieve)
        {
            // Finds the argument's position in the tree's items and returns the instance stored
            // there, so later changes act on the object the tree displays.
            return Feeds.Items.GetItemAt(Feeds.Items.IndexOf(channelFeedToRetrieve)) as ChannelFeed;
        }
        #endregion

        #region RssFeedControlEvents
        /// <summary>
        /// Window.Closed
        /// </summary>
		void MainApplicationClosed(object sender, System.EventArgs e)
		{
            // Persists the channels whenever the window closes, including through DoExitCommand.
            _handleFeeds.Save();
		}

        void DownLoadFeedCompleted(DownLoadFeedCompletedEventArgs e)
        {
            // On success the tree is bound to e.Channels only if it has no source yet; later
            // successes leave the existing binding as it is.
            if (e.Error == null)
            {
                if (Feeds.ItemsSource == null)
                {
                    Feeds.ItemsSource = e.Channels;
                }
            }
            else
            {
                // The text is the AddChannelError format filled with the error message, plus the
                // inner exception's message after a blank line when there is one.
                string error = string.Format(Properties.Resources.AddChannelError, e.Error.Message);
                if (e.Error.InnerException != null)
                    error += "\n\n" + e.Error.InnerException.Message;

                System.Windows.Forms.MessageBox.Show(error, Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }                
        }

        void DownLoadItemFeedCompleted(DownLoadItemFeedCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                // Same lazy binding as in DownLoadFeedCompleted, but to the collection owned by
                // _handleFeeds.
                if (Feeds.ItemsSource == null)
                {
                    Feeds.ItemsSource = _handleFeeds.Channels;
                }

                // A channel deleted while its download was pending is no longer in the tree and
                // is skipped. The whole item list is replaced, not merged.
                int index = Feeds.Items.IndexOf(e.Channel);
                if (index >= 0)
                    (Feeds.Items[index] as ChannelFeed).ItemFeeds = e.ItemFeeds;
            }
            else
            {
                // Names the failing channel by its URI instead of the error text; only the inner
                // exception's message, if any, is appended.
                string error = string.Format(Properties.Resources.ReloadItemFeedsError, e.ChannelUri);
                if (e.Error.InnerException != null)
                    error += "\n\n" + e.Error.InnerException.Message;

                System.Windows.Forms.MessageBox.Show(error, Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// TextBlock.MouseLeftButtonUp
        /// </summary>
        private void NavigateToItemFeed(object sender, MouseButtonEventArgs e)
        {
            // Tag must hold the ItemFeed whose link is converted and opened in the embedded
            // browser.
            TextBlock tb = sender as TextBlock;
            FeedWebBrowser.Navigate(RSSFeed.ConvertToUri((tb.Tag as ItemFeed).Link));
        }

        /// <summary>
        /// Command CopyItemFeedLink
        /// </summary>
        private void CopyItemFeedLink(object sender, System.Windows.RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            // Copies the raw link text, without the conversion used for navigation.
            System.Windows.Clipboard.SetText((mi.Tag as ItemFeed).Link);
        }

        /// <summary>
        /// Command VisitWebsite
        /// </summary>
        private void VisitWebsite(object sender, System.Windows.RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            Uri website;
            // Only absolute http or https addresses are opened through the shell. A relative value
            // such as news/feed, or another scheme such as ftp, is ignored without a message.
            if (Uri.TryCreate((mi.Tag as ChannelFeed).ChannelLink, UriKind.Absolute, out website)
                && (website.Scheme == Uri.UriSchemeHttp || website.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(new ProcessStartInfo(website.AbsoluteUri) { UseShellExecute = true });
            }
        }

        /// <summary>
        /// Command ReloadChannelFeeds
        /// </summary>
        private void ReloadChannelFeedItems(object sender, System.Windows.RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            // Resolves the Tag to the instance held by the tree before reloading it.
            ChannelFeed channelFeedSelected = GetChannelFeedSelected(mi.Tag as ChannelFeed);
            StartReloadChannelFeedItems(channelFeedSelected);
        }

        private void StartReloadChannelFeedItems(ChannelFeed channelToReload)
        {            
            // The placeholder goes first in the list so the reload is visible, and ItemFeeds must
            // not be null here. The successful completion replaces the whole list, which removes
            // the placeholder.
            channelToReload.ItemFeeds.Insert(0, new ItemFeed(Properties.Resources.ReloadingFeeds, null, null));
            _handleFeeds.DownLoadChannelItemFeeds(channelToReload);
        }

        /// <summary>
        /// Command DeleteChannelFeed
        /// </summary>
        private void DeleteChannelFeed(object sender, System.Windows.RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            ChannelFeed channelFeedSelected = GetChannelFeedSelected(mi.Tag as ChannelFeed);

            // Only Yes removes the channel from the collection that _handleFeeds owns.
            if (System.Windows.Forms.MessageBox.Show(string.Format(Properties.Resources.ConfirmDelete, channelFeedSelected.ChannelTitle),
                                    Title, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
                _handleFeeds.Channels.Remove(channelFeedSelected);
            }
        }

        /// <summary>
        /// Command DoNewCommand
        /// </summary>
        private void DoNewCommand(
            object sender, 
            ExecutedRoutedEventArgs e)
        {
            // A new dialog is built each time, centred on and owned by this window and using its
            // icon.
            AddFeedControl = new AddFeedUc();
            AddFeedControl.Owner = this;
            AddFeedControl.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            AddFeedControl.Icon = Icon;
            AddFeedControl.Title = Properties.Resources.AddRSSFeedTitle;

            // ShowDialog returns a nullable bool, so InputText is read only after an explicit
            // true.
            if (AddFeedControl.ShowDialog() == true)                
            {
                // A channel already in the collection is skipped, so entering the same address
                // again starts no download.
                if (!_handleFeeds.IsChannelFeedInCollection(AddFeedControl.InputText))
                    GetFeedItems(AddFeedControl.InputText);
            }
        }

        /// <summary>
        /// Command DoImportSettingsCommand
        /// </summary>
        private void DoImportSettingsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog importDialog = new System.Windows.Forms.OpenFileDialog();
            // The filter joins the description and pattern resources with the bar separator that
            // file dialogs expect.
            importDialog.Filter = Properties.Resources.XmlFiles + "|" + Properties.Resources.XmlExtension;
            importDialog.Title = Properties.Resources.ImportSettingsDialogTitle;
            if (importDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // Each imported address is checked against the collection before its download
                    // starts, and a null or empty list does nothing. Only ImportExportException is
                    // caught and shown.
                    List<string> channels = ImportExportSettings.Import(importDialog.FileName);
                    if (channels != null && channels.Count > 0)
                    {
                        foreach (string channel in channels)
                        {
                            if (!_handleFeeds.IsChannelFeedInCollection(channel))
                            {
                                GetFeedItems(channel);
                            }
                        }
                    }
                }
                catch (ImportExportException ex)
                {
                    string error = string.Format(Properties.Resources.ImportSettingsError, ex.Message);
                    if (ex.InnerException != null)
                        error += "\n\n" + ex.InnerException.Message;

                    System.Windows.Forms.MessageBox.Show(error, Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }                
            }                
        }

        /// <summary>
        /// Command DoExportSettingsCommand
        /// </summary>
        private void DoExportSettingsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog exportDialog = new System.Windows.Forms.SaveFileDialog();
            exportDialog.Filter = Properties.Resources.XmlFiles + "|" + Properties.Resources.XmlExtension;
            exportDialog.Title = Properties.Resources.ExportSettingsDialogTitle;
            exportDialog.FileName = Properties.Resources.ExportSettingsDefaultFileName;
            if (exportDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // The success message appears only when Export returns true; a false result
                    // shows nothing.
                    if (ImportExportSettings.Export(exportDialog.FileName, _handleFeeds))
                    {
                        System.Windows.Forms.MessageBox.Show(Properties.Resources.ExportSettingsSuccessful, Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
                catch (ImportExportException ex)
                {
                   string error = string.Format(Properties.Resources.ExportSettingsError, ex.Message);
                    if (ex.InnerException != null)
                        error += "\n\n" + ex.InnerException.Message;

                    System.Windows.Forms.MessageBox.Show(error, Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }                
            }                
        }

        /// <summary>
        /// Command CanExecuteExportSettingsCommand
        /// </summary>
        private void CanExecuteExportSettingsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Export, delete-all and reload-all are enabled only while the tree has items.
            e.CanExecute = Feeds.HasItems;
        }

        /// <summary>
        /// Command DoDeleteAllChannelFeeds
        /// </summary>
        private void DoDeleteAllChannelFeeds(object sender, ExecutedRoutedEventArgs e)
        {
            if (System.Windows.Forms.MessageBox.Show(Properties.Resources.ConfirmDeleteAllChannelFeeds, 
                    Title, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {                
                // Empties the collection that _handleFeeds owns, which is saved in that state when
                // the window closes.
                _handleFeeds.Channels.Clear();
            }
        }

        private void CanExecuteDeleteAllChannelFeeds(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Feeds.HasItems;
        }

        /// <summary>
        /// Command DoExitCommand
        /// </summary>
        private void DoExitCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Closing raises Closed, which saves the channels.
            Close();
        }

        /// <summary>
        /// Command DoReloadAllItemFeeds
        /// </summary>
        private void DoReloadAllItemFeeds(object sender, ExecutedRoutedEventArgs e)
        {
            // Every channel gets a placeholder and a new item download, including a channel that
            // is already reloading.
            foreach (ChannelFeed channelFeedSelected in _handleFeeds.Channels)
            {
                StartReloadChannelFeedItems(channelFeedSelected);                
            }
        }

        private void CanExecuteReloadAllItemFeeds(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Feeds.HasItems;
        }
        #endregion
    }
}
