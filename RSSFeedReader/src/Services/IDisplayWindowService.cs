/*
 * Lets view models open the add-feed, add-folder, move-to-folder and manage-feeds dialogs without
 * referring to any window.
 */
using RSSFeedReader.Data.Models;
using RSSFeedReader.ViewModels;

namespace RSSFeedReader.Services
{
    /// <summary>
    /// Opens the program's dialogs.
    /// </summary>
    public interface IDisplayWindowService
    {
        void ShowAddNewFeedView();

        void ShowAddNewFolderView();

        void ShowAddNewFolderView(Channel parent);

        void ShowMoveToFolderView(ChannelViewModel channelViewModel);

        void ShowManageFeedsView();
    }
}
