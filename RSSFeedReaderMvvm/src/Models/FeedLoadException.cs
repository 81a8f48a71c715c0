using System;

namespace RSSFeedReader.Models
{
    /// <summary>
    /// A feed could not be downloaded or read; Url names it.
    /// </summary>
    public class FeedLoadException : Exception
    {
        public FeedLoadException(string message, string url, Exception innerException)
            : base(message, innerException)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }
}
