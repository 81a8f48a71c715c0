/*
 * Backs a window for adding a feed. FeedUrl holds the typed address; the add command is enabled
 * only for a non-empty, well-formed address, and the exit command asks the view to close through
 * RequestClose. IDataErrorInfo reports a missing or malformed FeedUrl and no error for any other
 * property. The paste command copies clipboard text into FeedUrl when the box is empty and the
 * text is a valid url. All checks and the add itself go through ChannelDataSource.Instance, whose
 * first use loads the saved feeds.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using RSSFeedReader.Commands;
using RSSFeedReader.Models;
using RSSFeedReader.Resources;
using System.Windows;
using System.Diagnostics;

namespace RSSFeedReader.ViewModels
{
    public class AddNewFeedViewModel : ViewModelBase, IDataErrorInfo
    {
        #region Fields
        DelegateCommand _addNewFeedCommand;
        DelegateCommand _exitCommand;
        DelegateCommand _autoPasteUrlCommand;
        string _feedUrl;

        /// <summary>
        /// Filled by CanAutoPasteUrlCommand and read by DoAutoPasteUrlCommand, so the paste uses
        /// the text seen at the latest check.
        /// </summary>
        string _clipboardText;
        #endregion

        #region Constructor

        public AddNewFeedViewModel()
        {
            
        }

        #endregion

        #region Events

        public event EventHandler RequestClose;

        #endregion

        #region Public properties

        public string FeedUrl
        {
            get { return _feedUrl; }
            set
            {
                // An equal value returns early, so no change notification is sent.
                if (_feedUrl == value) return;
                _feedUrl = value;
                OnPropertyChanged("FeedUrl");
            }
        }

        public ICommand AddNewFeedCommand
        {
            get
            {
                // Created on first read, so every later read returns the same command object.
                if (_addNewFeedCommand == null)
                    _addNewFeedCommand = new DelegateCommand(this.DoAddNewFeedCommand, this.CanDoAddNewFeedCommand);

                return _addNewFeedCommand;
            }
        }

        private bool CanDoAddNewFeedCommand()
        {
            // A url that is already subscribed still enables the command; DoAddNewFeedCommand then
            // does nothing with it.
            return (!string.IsNullOrEmpty(_feedUrl) && ChannelDataSource.Instance.IsValidUrl(_feedUrl));
        }

        private void DoAddNewFeedCommand()
        {
            // Adding does not close the window; only ExitCommand raises RequestClose. The new
            // channel appears once its background load completes.
            if (IsNewFeed)
            {
                ChannelDataSource.Instance.AddChannel(FeedUrl);
                
            }
        }

        public ICommand ExitCommand
        {
            get
            {
                if (_exitCommand == null)
                    _exitCommand = new DelegateCommand(this.DoExitCommand);

                return _exitCommand;
            }
        }

        private void DoExitCommand()
        {
            OnRequestClose();
            
        }

        public ICommand AutoPasteUrlCommand
        {
            get
            {
                if (_autoPasteUrlCommand == null)
                    _autoPasteUrlCommand = new DelegateCommand(this.DoAutoPasteUrlCommand, this.CanAutoPasteUrlCommand);

                return _autoPasteUrlCommand;
            }
        }

        private bool CanAutoPasteUrlCommand()
        {
            // Clipboard.GetText returns an empty string when the clipboard holds no text, and that
            // disables the command.
            _clipboardText = Clipboard.GetText().Trim();
            return ((!string.IsNullOrEmpty(_clipboardText)) && ChannelDataSource.Instance.IsValidUrl(_clipboardText) && string.IsNullOrEmpty(FeedUrl));
 
        }

        private void DoAutoPasteUrlCommand()
        {          
            FeedUrl = _clipboardText;
            
        }
        #endregion

        #region Private properties

        private bool IsNewFeed
        {
            // Exact string comparison, so the same address with different case or a trailing slash
            // counts as new.
            get { return !ChannelDataSource.Instance.ContainsChannel(_feedUrl); }
        }

        #endregion

        #region Private methods

        private void OnRequestClose()
        {
            // The handler is copied to a local first, so an unsubscribe between the null test and
            // the call cannot leave a null delegate.
            var handler = RequestClose;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }


        private string GetValidationError(string propertyName)
        {
            // Only FeedUrl is validated. Any other property name returns null, which means no
            // error.
            if (propertyName != "FeedUrl")
                return null;

            string error = null;

            switch (propertyName)
            {
                case "FeedUrl":
                    error = ValidateUrl();
                    break;


                default:
                    Debug.Fail("Unexpected property being validated on feed: " + propertyName);
                    break;
            }

            Debug.WriteLineIf(error != null, string.Format("Validation on url feed error = {0}", error));

            return error;
        }

        private string ValidateUrl()
        {
            // The missing-value message takes priority; the format check runs only on a non-empty
            // address.
            if (String.IsNullOrEmpty(FeedUrl))
                return Strings.Channel_Url_IsMissing;
            else if (!ChannelDataSource.Instance.IsValidUrl(FeedUrl))
                return Strings.Channel_Url_Invalid;
            else
                return null;
        }
        #endregion

        #region IDataErrorInfo Members

        string IDataErrorInfo.Error
        {
            // Null means there is no error for the object as a whole; errors are reported per
            // property through the indexer.
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get { return this.GetValidationError(propertyName); }
        }
        #endregion
    }

    
}
