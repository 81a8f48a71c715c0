namespace RSSFeedReader.ViewModels
{
    /// <summary>
    /// The Manage feeds dialog: the tree of feeds and folders with the base's commands.
    /// </summary>
    public class ManageFeedsViewModel : ManageChannelBaseViewModel
    {
    }
}
