/*
 * Picks a destination folder for one channel. The inherited tree is pruned to folders only, and OK
 * asks the data source to move the channel into the selected folder, then closes. With nothing
 * selected, OK does nothing and the dialog stays open.
 */
using System;
using GalaSoft.MvvmLight.CommandWpf;
using RSSFeedReader.Data.Models;

namespace RSSFeedReader.ViewModels
{
    public class MoveToFolderViewModel : ManageChannelBaseViewModel
    {
        #region Fields

        ChannelViewModel _channelViewModelToMove;
        RelayCommand _okCommand;

        #endregion

        #region Constructor

        public MoveToFolderViewModel(ChannelViewModel channelViewModel)
            :base()
        {
            if (channelViewModel == null) throw new ArgumentNullException("channelViewModel");

            _channelViewModelToMove = channelViewModel;
            // The base constructor has already built the full tree, so this pruning always runs on
            // a complete tree.
            Initialize();
        }

        #endregion

        #region Commands

        public override RelayCommand OkCommand
        {
            get
            {
                return _okCommand ?? (_okCommand = new RelayCommand(() =>
                {
                    if (CurrentChannel == null) return;
                    ChannelDataSource.Instance.MoveToFolder(_channelViewModelToMove.ChannelID, CurrentChannel.ChannelID);
                    OnRequestClose();
                }));
            }
        } 

        #endregion

        #region Methods

        private void Initialize()
        {
            GetChannelFolders();
        }

        #endregion
    }
}
