using System;
namespace RSSFeedReader.Data.Models
{
    /// <summary>
    /// FeedLoadException
    /// </summary>
    public class FeedLoadException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FeedLoadException"/> class.
        /// </summary>
        public FeedLoadException(string message) : base(message) 
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeedLoadException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public FeedLoadException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeedLoadException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="url">The URL.</param>
        /// <param name="innerException">The inner exception.</param>
        public FeedLoadException(string message, string url, Exception innerException) : base(message, innerException) 
        {
            // Only this overload sets ChannelUrl; the other constructors leave it null.
            this.ChannelUrl = url;
        }

        /// <summary>
        /// Gets the Url that was being synchronised when the exception occured.
        /// </summary>
        /// <value>
        /// The Url that was being synchronised when the exception occured.
        /// </value>
        public string ChannelUrl { get; private set; }
    }
}
