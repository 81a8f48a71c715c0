using System;
namespace RSSFeedReader.Data.Models
{
    /// <summary>
    /// Event Arguments for the RemoveChannel event
    /// </summary>
    public class ChannelRemovedEventArgs : EventArgs
    {      
        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelRemovedEventArgs"/> class.
        /// </summary>
        /// <param name="oldChannel">The old channel.</param>
        public ChannelRemovedEventArgs(Channel oldChannel)
        {
            // Stored as given; null is not checked for.
            this.OldChannel = oldChannel;
        }

        /// <summary>
        /// Gets the old channel.
        /// </summary>
        /// <value>
        /// The old channel.
        /// </value>
        public Channel OldChannel { get; private set; }
    }
}
