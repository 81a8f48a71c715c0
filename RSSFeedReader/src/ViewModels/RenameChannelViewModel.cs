/*
 * Backs the rename dialog for one ChannelViewModel. It shows the current title and writes the new
 * one back on OK. The command is disabled for a null or empty title. A setter exception is logged
 * as a warning, and the dialog closes either way.
 */
using System;
using GalaSoft.MvvmLight.CommandWpf;
using RSSFeedReader.Resources;

namespace RSSFeedReader.ViewModels
{
    public class RenameChannelViewModel : MyViewModelBase
    {
        #region Fields

        ChannelViewModel _channelViewModel;
        RelayCommand<string> _okCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves the wrapped channel null, so Title and the OK action need the constructor that
        /// takes a channel.
        /// </summary>
        public RenameChannelViewModel()
            : base()
        {

        }

        public RenameChannelViewModel(ChannelViewModel channelViewModel)
        {
            if (channelViewModel == null) throw new ArgumentNullException("channelViewModel");

            _channelViewModel = channelViewModel;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Read live from the wrapped channel; no change notification is raised here.
        /// </summary>
        public string Title { get { return _channelViewModel.Title; } }

        public RelayCommand<string> OKCommand
        {
            get
            {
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
                    }, (title) =>
                        {
                            return !String.IsNullOrEmpty(title);
                        }
                        ));
            }
        } 

        #endregion
    }
}
