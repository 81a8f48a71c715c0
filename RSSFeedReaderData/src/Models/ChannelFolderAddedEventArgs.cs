using System;
namespace RSSFeedReader.Data.Models
{
    /// <summary>
    /// Event Arguments for the AddChannelFolder event
    /// </summary>
    public class ChannelFolderAddedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelFolderAddedEventArgs"/> class.
        /// </summary>
        /// <param name="newFolder">The new folder.</param>
        public ChannelFolderAddedEventArgs(Channel newFolder)
        {
            // Parent stays null with this constructor, which marks a folder added at the top
            // level.
            this.NewFolder = newFolder;
        }     

        /// <summary>
        /// Gets the new folder.
        /// </summary>
        /// <value>
        /// The new folder.
        /// </value>
        public Channel NewFolder { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelFolderAddedEventArgs"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="newFolder">The new folder.</param>
        public ChannelFolderAddedEventArgs(Channel parent,Channel newFolder)
        {
            // A non-null Parent means the folder was created inside that channel.
            this.Parent = parent;
            this.NewFolder = newFolder;
        }

        /// <summary>        
        /// Gets the parent.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        public Channel Parent { get; private set; }
    }
}
