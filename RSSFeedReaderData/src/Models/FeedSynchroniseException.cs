using System;
namespace RSSFeedReader.Data.Models
{
    /// <summary>
    /// FeedSynchroniseException
    /// </summary>
    public class FeedSynchroniseException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FeedSynchroniseException"/> class.
        /// </summary>
        public FeedSynchroniseException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeedSynchroniseException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public FeedSynchroniseException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeedSynchroniseException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="url">The URL.</param>
        /// <param name="innerException">The inner exception.</param>
        public FeedSynchroniseException(string message, string url, Exception innerException) : base(message, innerException)
        {
            // Only this overload and the four-argument one set ChannelUrl; the others leave it
            // null, so handlers must allow for a missing URL.
            this.ChannelUrl = url;
        }

         /// <summary>
        /// Initializes a new instance of the <see cref="FeedSynchroniseException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="url">The URL.</param>
        /// <param name="id">The id.</param>
        /// <param name="innerException">The inner exception.</param>
        public FeedSynchroniseException(string message, string url,Guid id, Exception innerException)
            : base(message, innerException)
        {
            // ChannelUrl and ChannelID both come from the caller and are not checked against each
            // other.
            this.ChannelUrl = url;
            // Without this overload ChannelID stays Guid.Empty, so an empty id means no channel
            // was named, not a real channel.
            this.ChannelID = id;
        }

        /// <summary>
        /// Gets the Url that was being synchronised when the exception occured.
        /// </summary>
        /// <value>
        /// The Url that was being synchronised when the exception occured.
        /// </value>
        public string ChannelUrl { get; private set; }


        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public Guid ChannelID { get; private set; }
    }
}
