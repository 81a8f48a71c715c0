/*
 * A serializable record of one feed's metadata and its posts. The parameterless constructor lets a
 * serializer fill the properties one by one, and the other constructor sets all but Posts at once.
 */
using System;
using System.Collections.Generic;

namespace RSSFeedReader.Models
{
    /// <summary>
    /// An RSS channel and its posts.
    /// </summary>
    [Serializable]
    public class Channel
    {
        private List<Post> _posts;

        public Channel()
        {
        }

        public Channel(string title, string description, string link, string imageUrl, string url)
        {
            Title = title;
            Description = description;
            Link = link;
            ImageUrl = imageUrl;
            Url = url;
        }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Link { get; set; }

        public string ImageUrl { get; set; }

        /// <summary>The address of the RSS document.</summary>
        public string Url { get; set; }

        /// <summary>
        /// The getter never returns null: a list that was never set, or was set to null, is
        /// replaced by a new empty one on the next read.
        /// </summary>
        public List<Post> Posts
        {
            get { return _posts ?? (_posts = new List<Post>()); }
            set { _posts = value; }
        }
    }
}
