using System;
using GalaSoft.MvvmLight.CommandWpf;
using RSSFeedReader.Data.Models;

namespace RSSFeedReader.ViewModels
{
    /// <summary>
    /// The Create New Folder dialog: adds a folder under a parent folder, or at the root.
    /// </summary>
    public class AddNewFolderViewModel : MyViewModelBase
    {
        private readonly Channel _parent;
        private RelayCommand<string> _okCommand;

        public AddNewFolderViewModel(Channel parent)
        {
            _parent = parent;
        }

        public RelayCommand<string> OkCommand
        {
            get
            {
                return _okCommand ?? (_okCommand = new RelayCommand<string>(title =>
                {
                    ChannelDataSource.Instance.AddNewFolder(title, _parent);
                    OnRequestClose();
                }, title => !String.IsNullOrEmpty(title)));
            }
        }
    }
}
