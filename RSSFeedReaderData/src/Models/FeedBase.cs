using System;

namespace RSSFeedReader.Data.Models
{
    /// <summary>
    /// Abstract Class to represent an item in a feed
    /// </summary>
    [Serializable]
    public abstract class FeedBase
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public FeedBase() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="title">title</param>
        /// <param name="description">description</param>
        /// <param name="link">link</param>
        public FeedBase(string title, string description, string link)
        {
            // Values are stored as given; null or empty title, description or link are accepted
            // here.
            this.Title = title;
            this.Description = description;
            this.Link = link;
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the link.
        /// </summary>
        /// <value>
        /// The link.
        /// </value>
        public string Link { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            // Returns Title unchanged, so a null title gives a null string in any list that shows
            // items with ToString.
            return this.Title;
        }      

    }
}
