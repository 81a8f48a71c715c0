namespace RSSFeedReader.Models
{
    /// <summary>
    /// EventArgs for the <see cref = "ChannelDataSource.FeedLoadException" /> event.
    /// </summary>
    public class FeedLoadExceptionEventArgs : System.EventArgs
    {
        private FeedLoadException error;
        
        /// <summary>
        /// Creates a new instance of the FeedLoadExceptionEventArgs class.
        /// </summary>
        /// <param name="error">FeedLoadException.</param>
        public FeedLoadExceptionEventArgs( FeedLoadException error )
        {
            Error = error;
        }
        
        /// <summary>
        /// Gets  the error.
        /// </summary>
        public FeedLoadException Error
        {
            get { return error; }
            private set { error = value; }
        }
    }
}
