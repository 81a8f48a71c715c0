/*
 * A serializable post of a channel. The four-argument constructor sets everything but IsRead,
 * which stays false until it is set.
 */
using System;

namespace RSSFeedReader.Models
{
    /// <summary>
    /// One item of a channel.
    /// </summary>
    [Serializable]
    public class Post
    {
        public Post()
        {
        }

        public Post(string title, string description, string link, string publishedDate)
        {
            Title = title;
            Description = description;
            Link = link;
            PublishedDate = publishedDate;
        }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Link { get; set; }

        /// <summary>
        /// Kept as the feed's text and never parsed into a date.
        /// </summary>
        public string PublishedDate { get; set; }

        public bool IsRead { get; set; }
    }
}
