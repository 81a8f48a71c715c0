namespace RSSFeedReader.Data.Models
{
    using System;

    /// <summary>
    /// Holds the channel moved into a folder and that folder (null for the root).
    /// </summary>
    public class ChannelMovedToFolderEventArgs : EventArgs
    {
        public ChannelMovedToFolderEventArgs(Channel channelToMove, Channel destinationFolder)
        {
            this.ChannelToMove = channelToMove;
            this.DestinationFolder = destinationFolder;
        }

        public Channel ChannelToMove { get; private set; }

        public Channel DestinationFolder { get; private set; }
    }
}
