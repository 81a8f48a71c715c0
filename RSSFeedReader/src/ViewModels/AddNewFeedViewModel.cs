/*
 * Backs the add-feed dialog: it holds the typed URL, reports validation errors through
 * IDataErrorInfo, and adds the feed to the shared ChannelDataSource when the add command runs. The
 * add command is enabled only for a non-empty URL that IsValidUrl accepts. On success it raises
 * RequestClose; a URL the data source already contains shows a message and leaves the dialog open.
 * The paste command reads the clipboard each time its enabled state is checked and offers that
 * text only while the URL field is still empty.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using GalaSoft.MvvmLight.CommandWpf;
using RSSFeedReader.Data.Models;
using RSSFeedReader.Resources;

namespace RSSFeedReader.ViewModels
{
    public class AddNewFeedViewModel : MyViewModelBase, IDataErrorInfo
    {
        #region Fields

        string _feedUrl;
        string _clipboardText;

        RelayCommand _addNewFeedCommand;
        RelayCommand _autoPasteUrlCommand;

        #endregion

        #region Constructor

        public AddNewFeedViewModel()
            : base()
        {

        }

        #endregion

        #region Commands

        public RelayCommand AddNewFeedCommand
        {
            get
            {
                // Created once on first access, so every binding shares the same command instance.
                return _addNewFeedCommand ?? (_addNewFeedCommand = new RelayCommand(() =>
                {
                    if (IsNewFeed())
                    {
                        ChannelDataSource.Instance.AddChannel(FeedUrl);
                        OnRequestClose();
                    }
                    else
                    {
                        DisplayMessage.ShowMessage("The feed all ready exists", Strings.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }, () =>
                {
                    return !String.IsNullOrEmpty(_feedUrl) && ChannelDataSource.Instance.IsValidUrl(_feedUrl);
                }
                    ));
            }
        }

        public RelayCommand AutoPasteUrlCommand
        {
            get
            {
                return _autoPasteUrlCommand ?? (_autoPasteUrlCommand = new RelayCommand(() =>
                    {
                        FeedUrl = _clipboardText;
                    }, () =>
                    {
                        // The enabled check also stores the trimmed clipboard text, and the
                        // execute action copies that stored value, so the pasted text is what the
                        // clipboard held when the state was last checked.
                        _clipboardText = System.Windows.Clipboard.GetText().Trim();                        
                        return !String.IsNullOrEmpty(_clipboardText) && ChannelDataSource.Instance.IsValidUrl(_clipboardText)
                            && String.IsNullOrEmpty(FeedUrl);
                    }));
            }
        }

        #endregion

        #region Properties

        public string FeedUrl
        {
            get { return _feedUrl; }
            set
            {
                // Assigning the current value again raises no PropertyChanged and so triggers no
                // re-validation.
                if (_feedUrl == value)
                    return;

                _feedUrl = value;

                RaisePropertyChanged("FeedUrl");
            }
        } 

        #endregion

        #region Methods

        /// <summary>
        /// Only FeedUrl is validated; any other property name returns null, which binding treats as
        /// no error. Non-null errors are also logged as warnings.
        /// </summary>
        private string GetValidationError(string propertyName)
        {
            if (propertyName != "FeedUrl")
                return null;

            string error = null;

            switch (propertyName)
            {
                case "FeedUrl":
                    error = ValidateUrl();
                    break;
                default:
                    System.Diagnostics.Debug.Fail("Unexpected property being validated on feed: " + propertyName);
                    break;
            }

            if (error != null)
            {
                Logger.LogMessage(Strings.LogTypeWarning, String.Format("Validation on url feed error = {0}", error));
            }

            return error;
        }

        private string ValidateUrl()
        {
            // Emptiness is tested before format, so an empty field reports the missing-URL message
            // rather than the invalid one.
            if (String.IsNullOrEmpty(FeedUrl)) return Strings.Channel_Url_IsMissing;

            else if (!ChannelDataSource.Instance.IsValidUrl(FeedUrl))
                return Strings.Channel_Url_Invalid;

            else return null;
        }

        private bool IsNewFeed()
        {
            // The duplicate test is left to ContainsChannel on the URL exactly as entered.
            return !ChannelDataSource.Instance.ContainsChannel(_feedUrl); 
        }

        #endregion

        #region IDataErrorInfo Members

        string IDataErrorInfo.Error
        {
            // There is no object-level error; all validation is per property.
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }

        #endregion
    }
}
