using System;

namespace RSSFeedReader.Data.Models
{
    /// <summary>
    /// Event Arguments for MoveChannel Event
    /// </summary>
    public class ChannelMovedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelMovedEventArgs"/> class.
        /// </summary>
        /// <param name="channelToMove">The channel to move.</param>
        public ChannelMovedEventArgs(Channel channelToMove) : this(channelToMove, null) { }     

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelMovedEventArgs"/> class.
        /// </summary>
        /// <param name="channelToMove">The channel to move.</param>
        /// <param name="channelToMoveTo">The channel to move to.</param>
        public ChannelMovedEventArgs(Channel channelToMove, Channel channelToMoveTo)
        {
            // Null means the channel is being moved with no target folder, which is what the
            // one-argument constructor passes.
            this.ChannelToMoveTo = channelToMoveTo;
            // Stored as given; neither argument is checked for null.
            this.ChannelToMove = channelToMove;
        }

         /// <summary>
        /// Gets the channel to move to.
        /// </summary>
        /// <value>
        /// The channel to move to.
        /// </value>
        public Channel ChannelToMoveTo { get; private set; }

        /// <summary>
        /// Gets the channel to move.
        /// </summary>
        /// <value>
        /// The channel to move.
        /// </value>
        public Channel ChannelToMove { get; private set; }
    }
}
