/*
 * Links the main window to the ChannelDataSource singleton. User actions arrive as
 * DelegateCommands that are created on first use and then call the data source or open dialogs.
 * The data source reports back through its load, sync, remove and error events, and the handlers
 * copy each change into the Channels collection of ChannelViewModels. The selected channel is not
 * stored: CurrentChannel is found on each read by looking for the one channel whose IsSelected is
 * true, and a PropertyChanged hook on every channel view model re-raises CurrentChannel and
 * updates the window title.
 */
using RSSFeedReader.Commands;
using RSSFeedReader.Controls;
using RSSFeedReader.Models;
using RSSFeedReader.Resources;
using RSSFeedReader.Views;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;

namespace RSSFeedReader.ViewModels {
    /// <summary>
    /// Represents the main ViewModel class.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Every view model added here gets OnChannelViewModelPropertyChanged attached, and that
        /// handler is detached again before the item is removed or cleared.
        /// </summary>
        private readonly ObservableCollection<ChannelViewModel> _channels = 
            new ObservableCollection<ChannelViewModel>();

        /// <summary>
        /// Each command field stays null until its property getter first runs; after that the
        /// getter returns the same instance every time.
        /// </summary>
        private DelegateCommand _exitCommand;
        private DelegateCommand _newCommand;
        private DelegateCommand _openInBrowserCommand;
        private DelegateCommand _syncChannelCommand;
        private DelegateCommand _syncAllChannelsCommand;
        private DelegateCommand _importFeedsCommand;
        private DelegateCommand _exportCommand;
        private DelegateCommand _deleteChannelCommand;
        private DelegateCommand _deleteAllChannelsCommand;

        /// <summary>
        /// Kept in fields so that OnAddNewFeedRequestClose can reach the open dialog and read its
        /// view model; both are replaced each time NewCommand runs.
        /// </summary>
        private AddNewFeedView _addNewFeedView;
        private AddNewFeedViewModel _addNewFeedViewModel;
        private readonly MainView _mainView;

        /// <summary>
        /// True until the first channel arrives after construction or after a delete-all; that
        /// channel is selected automatically.
        /// </summary>
        private bool _isFirstChannel = true;

        /// <summary>
        /// Creates a new instance of the MainViewModel class.
        /// </summary>
        /// <param name="mainView">MainView class.</param>
        public MainViewModel(MainView mainView)
        {
            _mainView = mainView;
            _mainView.Closed += OnMainViewClosed;
            // From here on, channels loaded, synced or removed by the data source reach this view
            // model only through these four handlers.
            ChannelDataSource.Instance.ChannelLoaded += OnChannelLoaded;
            ChannelDataSource.Instance.ChannelSynchronised += OnChannelSynched;
            ChannelDataSource.Instance.ChannelRemoved += OnChannelRemoved;
            ChannelDataSource.Instance.FeedLoadException += OnFeedLoadException;
        }

        /// <summary>
        /// Gets the command to exit application.
        /// </summary>
        public ICommand ExitCommand {
            get {
                if (null == _exitCommand) {
                    _exitCommand = new DelegateCommand(DoExit);
                }
                return _exitCommand;
            }
        }
        private void DoExit()
        {
            _mainView.Close();
        }

        /// <summary>
        /// Gets the command to show AddFeedView.
        /// </summary>
        public ICommand NewCommand {
            get {
                if (null == _newCommand) {
                    _newCommand = new DelegateCommand(DoNewCommand);
                }
                return _newCommand;
            }
        }
        private void DoNewCommand()
        {
            // A fresh dialog and view model are built on each run; setting Owner ties the dialog
            // to the main window.
            _addNewFeedView = new AddNewFeedView();
            _addNewFeedViewModel = new AddNewFeedViewModel();
            _addNewFeedView.DataContext = _addNewFeedViewModel;
            _addNewFeedView.Owner = _mainView;
            // The RequestClose handler must be attached before ShowDialog, because ShowDialog
            // blocks until the dialog closes.
            _addNewFeedViewModel.RequestClose += OnAddNewFeedRequestClose;
            _addNewFeedView.ShowDialog();
        }

        /// <summary>
        /// Gets the command to open post in browser.
        /// </summary>
        public ICommand OpenInBrowserCommand {
            get {
                if (_openInBrowserCommand == null) 
                    _openInBrowserCommand = new DelegateCommand(DoOpenInBrowserCommand, CanDoOpenInBrowserCommand);
                return _openInBrowserCommand;
            }
        }
        private bool CanDoOpenInBrowserCommand()
        {
            // Both checks are needed because DoOpenInBrowserCommand reads
            // CurrentChannel.SelectedPost.Link without testing either for null.
            return CurrentChannel != null && CurrentChannel.SelectedPost != null;
        }
        private void DoOpenInBrowserCommand() 
        {
            // UseShellExecute makes the link open in the system's default handler instead of being
            // started as a program path.
            Process.Start(new ProcessStartInfo(CurrentChannel.SelectedPost.Link) { UseShellExecute = true });
        }
        /// <summary>
        /// Gets the command to sync channel.
        /// </summary>
        public ICommand SyncChannelCommand {
            get {
                if (_syncChannelCommand == null) 
                    _syncChannelCommand = 
                        new DelegateCommand(DoSyncChannelCommand, CanDoSyncChannelCommand);
                return _syncChannelCommand;
            }
        }
        private bool CanDoSyncChannelCommand()
        {
            return (CurrentChannel != null);
        }
        private void DoSyncChannelCommand()
        {
            // The loading flag stays set until OnChannelSynched clears it for the channel with
            // this Url.
            CurrentChannel.IsLoading = true;
            ChannelDataSource.Instance.SyncChannel(CurrentChannel.Url);
        }
        /// <summary>
        /// Gets the command to Sync All channel.
        /// </summary>
        public ICommand SyncAllChannelsCommand
        {
            get
            {
                if (_syncAllChannelsCommand == null) 
                    _syncAllChannelsCommand = 
                        new DelegateCommand(DoSyncAllChannelsCommand, CanDoSyncAllChannelsCommand);
                return _syncAllChannelsCommand;
            }
        }
        private bool CanDoSyncAllChannelsCommand()
        {
            return HasChannels();
        }
        private void DoSyncAllChannelsCommand()
        {
            ChannelDataSource.Instance.SyncAllChannels();
        }
        /// <summary>
        /// Gets the command to import feeds.
        /// </summary>
        public ICommand ImportFeedsCommand {
            get {
                if (_importFeedsCommand == null)
                    _importFeedsCommand = new DelegateCommand(DoImportFeedsCommand);
                return _importFeedsCommand;
            }
        }
        private void DoImportFeedsCommand()
        {
            string filePath = string.Empty;
            // The filter follows the Windows Forms "description|pattern" format; if XmlExtension
            // were ".xml", the pattern part would be "*.xml".
            DialogResult result = 
                _mainView.OpenFileDialog(Strings.MainView_ImportFeedsDialogTitle, 
                    Strings.XmlFiles + "|*" + Strings.XmlExtension, out filePath);
            // Cancel or any other result leaves the feeds untouched and shows nothing.
            if (result == DialogResult.OK) {
                try {
                    ImportExport.Import(filePath);
                    MessageBox.Show(
                        Strings.MainView_ImportFeedsSuccessful, 
                        Strings.MainView_Title, 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Asterisk);
                }
                catch (ImportExportException exception) {
                    // Only ImportExportException is caught; the inner exception's message, when
                    // there is one, follows after a blank line.
                    string errorMessage = string.Format(Strings.MainView_ImportFeedsError, exception.Message);
                    if (exception.InnerException != null)
                        errorMessage += "\n\n" + exception.InnerException.Message;
                    _mainView.ShowMessage(
                        errorMessage,
                        Strings.MainView_Title, 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Hand);
                }
            }
        }
        /// <summary>
        /// Gets the command to export feeds.
        /// </summary>
        public ICommand ExportFeedsCommand
        {
            get
            {
                if (_exportCommand == null)
                    _exportCommand = new DelegateCommand(DoExportFeedsCommand, CanDoExportFeedsCommand);
                return _exportCommand;
            }
        }
        private bool CanDoExportFeedsCommand()
        {
            return HasChannels();
        }
        private void DoExportFeedsCommand()
        {
            string filePath = string.Empty;
            DialogResult result =
                _mainView.SaveFileDialog(Strings.MainView_ExportFeedsDialogTitle,
                    Strings.XmlFiles + "|*" + Strings.XmlExtension, out filePath);
            
            // As with import, only an OK result writes the file, and only ImportExportException is
            // turned into an error message.
            if (result == DialogResult.OK) {
                try {
                    ImportExport.Export(filePath);
                    MessageBox.Show(
                        Strings.MainView_ExportFeedsSuccessful, 
                        Strings.MainView_Title, 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Asterisk);
                }
                catch (ImportExportException exception) {
                    string errorMessage = string.Format(Strings.MainView_ExportFeedsError, exception.Message);
                    if (exception.InnerException != null)
                        errorMessage += "\n\n" + exception.InnerException.Message;
                    _mainView.ShowMessage(
                        errorMessage,
                        Strings.MainView_Title, 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Hand);
                }
            }
        }
        /// <summary>
        /// Gets the command to delete feed.
        /// </summary>
        public ICommand DeleteChannelCommand {
            get {
                if (_deleteChannelCommand == null)
                    _deleteChannelCommand =
                        new DelegateCommand(DoDeleteChannelCommand, CanDoDeleteChannelCommand);
                return _deleteChannelCommand;
            }
        }
        private bool CanDoDeleteChannelCommand()
        {
            return HasChannels() && CurrentChannel != null;
        }
        private void DoDeleteChannelCommand()
        {
            // Only the data source is changed here; the matching view model leaves Channels when
            // the data source raises ChannelRemoved and OnChannelRemoved handles it.
            ChannelDataSource.Instance.RemoveChannel(CurrentChannel.Url);
        }

        /// <summary>
        /// Linear search by exact string match on Url; when nothing matches it writes a debug line
        /// and returns null, and both callers then ignore the event.
        /// </summary>
        private ChannelViewModel FindChannelViewModelByUrl(string url)
        {
            foreach (ChannelViewModel viewModel in Channels) {
                if (viewModel.Url == url) {
                    return viewModel;
                }
            }

            Debug.WriteLine(string.Format("No ChannelViewModel with '{0}' url could be found, why?", url));
            return null;
        }

        private bool HasChannels()
        {
            return Channels.Count > 0 && Channels != null;
        }

        /// <summary>
        /// Gets the command to Delete All channel.
        /// </summary>
        public ICommand DeleteAllChannelsCommand
        {
            get
            {
                if (_deleteAllChannelsCommand == null)
                    _deleteAllChannelsCommand = 
                        new DelegateCommand(DoDeleteAllChannelsCommand, CanDoDeleteAllChannelsCommand);
                return _deleteAllChannelsCommand;
            }
        }
        private bool CanDoDeleteAllChannelsCommand() 
        {
            return HasChannels();
        }
        private void DoDeleteAllChannelsCommand()
        {
            // The data source is emptied first; then each view model is unhooked before the clear,
            // so the cleared items no longer trigger title or CurrentChannel updates.
            ChannelDataSource.Instance.RemoveAllChannels();
            foreach (ChannelViewModel channelViewModel in Channels)
                channelViewModel.PropertyChanged -= OnChannelViewModelPropertyChanged;
            Channels.Clear();
            // Resetting the flag makes the next loaded channel the selected one again, just as at
            // startup.
            _isFirstChannel = true;
        }
        /// <summary>
        /// Gets the Channels.
        /// </summary>
        public ObservableCollection<ChannelViewModel> Channels 
        {
            get
            {
                return _channels;
            }
        }
        /// <summary>
        /// Gets the current channel.
        /// </summary>
        public ChannelViewModel CurrentChannel {
            get {
                // Computed on every read, so its cost grows with the channel count, and it
                // reflects the IsSelected flags at that moment.
                return FindSelectedChannel();
            }
        }

        private ChannelViewModel FindSelectedChannel() {
            try
            {
                // Single throws both when no channel is selected and when more than one is; the
                // catch turns either case into null. For example, with three channels of which
                // none is selected, the result is null, and with exactly one selected it is that
                // one.
                ChannelViewModel currentChannel = _channels.Single(channel => channel.IsSelected);
                Debug.WriteLine(string.Format("ChannelViewModel {0} was found", currentChannel.Title));
                return currentChannel;
            }
            catch (Exception exception)
            {
                Debug.WriteLine(exception.Message);
                return null;
            }
        }

        private void OnChannelLoaded(object sender, ChannelLoadedEventArgs e) 
        {
            ObservableCollection<PostViewModel> posts =
                new ObservableCollection<PostViewModel>();
            // Posts are wrapped in PostViewModels in the order the event supplies them.
            e.NewPosts.ForEach(post => posts.Add(new PostViewModel(post)));
            ChannelViewModel channelViewModel = new ChannelViewModel(e.NewChannel, posts);
            // The handler is attached before IsSelected is set below, so any IsSelected
            // notification raised for the first channel already reaches
            // OnChannelViewModelPropertyChanged.
            channelViewModel.PropertyChanged += OnChannelViewModelPropertyChanged;
            _channels.Add(channelViewModel);
            // Only the first channel is auto-selected, together with its first post if it has any
            // posts.
            if (_isFirstChannel) {
                channelViewModel.IsSelected = true;
                if (channelViewModel.Posts.Count > 0)
                    channelViewModel.Posts[0].IsSelected = true;
                _isFirstChannel = false;
            }
        }
        private void OnChannelSynched(object sender, ChannelLoadedEventArgs e)
        {
            ChannelViewModel channelViewModelSynched =
                FindChannelViewModelByUrl(e.NewChannel.Url);
            // An unknown Url returns early, which also leaves that channel's IsLoading unchanged.
            if (channelViewModelSynched == null)
                return;
            // A sync replaces the post list wholesale and selects its first post again, so the
            // earlier post selection is lost.
            channelViewModelSynched.Posts.Clear();
            e.NewPosts.ForEach(post => channelViewModelSynched.Posts.Add(new PostViewModel(post)));
            if (channelViewModelSynched.Posts.Count > 0)
                channelViewModelSynched.Posts[0].IsSelected = true;
            channelViewModelSynched.IsLoading = false;
        }
        private void OnChannelRemoved(object sender, ChannelRemovedEventArgs e) 
        {
            ChannelViewModel channelViewModel = FindChannelViewModelByUrl(e.OldChannel.Url);
            // A removal for a Url with no view model is ignored.
            if (channelViewModel == null) return;
            channelViewModel.PropertyChanged -= OnChannelViewModelPropertyChanged;
            Channels.Remove(channelViewModel);
        }
        private void OnChannelViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only selection changes matter here; the title changes only when exactly one channel
            // is selected, because CurrentChannel is null otherwise.
            if (e.PropertyName == "IsSelected") {
                OnPropertyChanged("CurrentChannel");
                if (CurrentChannel != null)
                    _mainView.Title = string.Format(Strings.MainView_Title_CurrentChannel, CurrentChannel.Title);
            }
        }
        private void OnAddNewFeedRequestClose(object sender, EventArgs e)
        {
            // A non-null FeedUrl gives true and null gives false; assigning DialogResult to a
            // window shown with ShowDialog closes it, and ShowDialog returns that value.
            _addNewFeedView.DialogResult = _addNewFeedViewModel.FeedUrl != null;
        }
        private void OnMainViewClosed(object sender, EventArgs e) 
        {
            // Saving happens only when the main window closes, so the data source's state at that
            // moment is what gets persisted.
            ChannelDataSource.Instance.Save();
        }
        private void OnFeedLoadException(object sender, FeedLoadExceptionEventArgs e)
        {
            // The Yes/No answer decides whether the failing feed is dropped; on No the channel
            // stays in the data source.
            var result = _mainView.ShowMessage(string.Format(Strings.MainViewModel_FeedLoadException, e.Error.Message, e.Error.InnerException.Message), 
                Strings.MainView_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
            if (result == DialogResult.Yes) {
                // The channel is removed only if the data source still holds it, and the removal
                // then reaches Channels through OnChannelRemoved.
                if (ChannelDataSource.Instance.ContainsChannel(e.Error.Url))
                    ChannelDataSource.Instance.RemoveChannel(e.Error.Url);
            }
        }
    }
}
