namespace RSSFeedReader.Data.Models
{
    /// <summary>
    /// The kind of a channel in the tree: a feed, or a folder holding feeds.
    /// </summary>
    public enum ChannelType
    {
        None,
        Feed,
        Folder
    }
}
