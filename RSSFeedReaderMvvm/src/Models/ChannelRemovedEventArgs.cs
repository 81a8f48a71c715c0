namespace RSSFeedReader.Models
{
    /// <summary>
    /// EventArgs for the <see cref = "ChannelDataSource.ChannelRemoved" /> event.
    /// </summary>
    public class ChannelRemovedEventArgs : System.EventArgs
    {
        private Channel oldChannel;
        
        /// <summary>
        /// Creates a new instance of the ChannelRemovedEventArgs class.
        /// </summary>
        /// <param name="oldChannel">The removed channel.</param>
        public ChannelRemovedEventArgs( Channel oldChannel )
        {
            OldChannel = oldChannel;
        }
        
        /// <summary>
        /// Gets the removed channel.
        /// </summary>
        public Channel OldChannel
        {
            get { return oldChannel; }
            private set { oldChannel = value; }
        }
    }
}
