using System;

namespace RSSFeedReader.Data.Models
{
    /// <summary>
    /// Our implementation of an RSS Post
    /// </summary>
    [Serializable]
    public class Post : FeedBase
    {             
        /// <summary>
        /// Initializes a new instance of the <see cref="Post"/> class.
        /// </summary>
        public Post() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Post"/> class.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="description">The description.</param>
        /// <param name="link">The link.</param>
        /// <param name="publishedDate">The published date.</param>
        public Post(string title, string description, string link, string publishedDate)
            : base(title, description, link)
        {
            // The date is kept as text as given; no parsing or check is done.
            this.PublishedDate = publishedDate;
        }


        /// <summary>
        /// Gets or sets the published date.
        /// </summary>
        /// <value>
        /// The published date.
        /// </value>
        public string PublishedDate { get; set; }


        /// <summary>
        /// Private member to hold the value for the IsRead property.
        /// </summary>
        private bool isRead;

        /// <summary>
        /// Gets or sets a value indicating whether [is read].
        /// </summary>
        /// <value>       
        /// <c>true</c> if [is read]; otherwise, <c>false</c>.
        /// </value>
        public bool IsRead
        {
            get
            {
                return this.isRead;
            }
            set
            {
                // The flag is only stored here and is not linked to anything else.
                this.isRead = value;
            }
        }
    }
}
