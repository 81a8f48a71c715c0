/*
 * Backs the channel properties dialog: it exposes read-only pass-through properties of one
 * ChannelViewModel, plus commands to rename the channel, open its home page and copy its link. The
 * parameterless constructor leaves the wrapped channel null, so the properties and commands that
 * read it need the other constructor.
 */
using System;
using System.Windows;
using System.Diagnostics;
using GalaSoft.MvvmLight.CommandWpf;
using RSSFeedReader.Resources;

namespace RSSFeedReader.ViewModels
{
    public class ChannelPropertiesViewModel : MyViewModelBase
    {
        #region Fields

        ChannelViewModel _channelViewModel;        
        RelayCommand<string> _okCommand;
        RelayCommand _goToHomePageCommand;
        RelayCommand _copyLinkCommand;

        #endregion

        #region Constructor

        public ChannelPropertiesViewModel()
            : base()
        {

        }

        public ChannelPropertiesViewModel(ChannelViewModel channelViewModel)
        {
            // A null channel is rejected at once, so the pass-through properties below can read it
            // without checks.
            if (channelViewModel == null) throw new ArgumentNullException("channelViewModel");

            _channelViewModel = channelViewModel;
        }

        #endregion

        #region Commands

        public RelayCommand<string> OKCommand
        {
            get
            {
                // OK writes the command parameter to the channel's title with no enabled check, so
                // an empty or null title is passed on. Any exception from the setter is logged as
                // a warning, and the dialog asks to close whether or not the rename succeeded.
                return _okCommand ?? (_okCommand = new RelayCommand<string>(
                    (title) =>
                    {
                        try
                        {
                            _channelViewModel.Title = title;
                        }
                        catch (Exception ex)
                        {
                            Logger.LogMessage(Strings.LogTypeWarning, String.Format("An error has occured: {0}", ex.Message));
                        }
                        finally
                        {
                            OnRequestClose();
                        }
                    }
                        ));
            }
        }

        public RelayCommand GoToHomePageCommand
        {
            get
            {
                return _goToHomePageCommand ?? (_goToHomePageCommand = new RelayCommand(
                    () =>
                    {
                        Uri homePage;
                        if (Uri.TryCreate(Link, UriKind.Absolute, out homePage)
                            && (homePage.Scheme == Uri.UriSchemeHttp || homePage.Scheme == Uri.UriSchemeHttps))
                        {
                            Process.Start(new ProcessStartInfo(homePage.AbsoluteUri) { UseShellExecute = true });
                        }
                    }
                    
                    ));
            }
        }

        public RelayCommand CopyLinkCommand
        {
            get
            {
                return _copyLinkCommand ?? (_copyLinkCommand = new RelayCommand(
                    () =>
                    {
                        // Clipboard.SetText throws on a null Link, so none copies nothing.
                        if (Link != null)
                            Clipboard.SetText(Link);
                    }
                    ));
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// These read the wrapped channel on every access and raise no change notifications of
        /// their own.
        /// </summary>
        public string Title { get { return _channelViewModel.Title; } }

        public string Url { get { return _channelViewModel.Url; } }

        public string ImageUrl { get { return _channelViewModel.ImageUrl; } }

        public string Link { get { return _channelViewModel.Link; } }

        public string Description { get { return _channelViewModel.Description; } } 

        #endregion
    }
}
