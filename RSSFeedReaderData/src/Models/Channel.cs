using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace RSSFeedReader.Data.Models
{
    /// <summary>
    /// Our implementation of an RSS Channel
    /// </summary>
    [DebuggerDisplay("Title: {Title}")]
    [Serializable]
    public class Channel : FeedBase
    {
        /// <summary>
        /// Private member to hold the value for the Posts property.
        /// </summary>
        private List<Post> _posts;

        /// <summary>
        /// Private member to hold the value for the Children property.
        /// </summary>
        private List<Channel> _children = new List<Channel>();
         
        /// <summary>
        /// Private member to hold the value for the ChannelType property.
        /// </summary>
        private ChannelType _channelType;

        /// <summary>
        /// Private member to hold the value for the ChannelID property.
        /// </summary>
        private Guid _channelID;

        /// <summary>
        /// Private member to hold the value for the ParentID property.
        /// </summary>
        private Guid _parentID;

        /// <summary>
        /// Initializes a new instance of the <see cref="Channel"/> class.
        /// </summary>
        public Channel()
        {
            // None here is read back as Feed by the ChannelType getter unless a type is set first.
            this._channelType = ChannelType.None;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Channel"/> class.
        /// </summary>
        /// <param name="channelID">The channel ID.</param>
        /// <param name="title">The title.</param>
        /// <param name="description">The description.</param>
        /// <param name="link">The link.</param>
        /// <param name="imageUrl">The image URL.</param>
        /// <param name="url">The URL.</param>
        public Channel(Guid channelID, string title, string description, string link, string imageUrl, string url)
            : base(title, description, link)
        {
            this._channelID = channelID;
            this.ImageUrl = imageUrl;
            this.Url = url;       
            // Left as None so the getter resolves it to Feed; folders must set ChannelType to
            // Folder after construction.
            this._channelType = ChannelType.None;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Channel"/> class.
        /// </summary>
        /// <param name="channelID">The channel ID.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="title">The title.</param>
        /// <param name="description">The description.</param>
        /// <param name="link">The link.</param>
        /// <param name="imageUrl">The image URL.</param>
        /// <param name="url">The URL.</param>
        public Channel(Guid channelID, Channel parent, string title, string description, string link, string imageUrl, string url)
            : base(title, description, link)
        {
            if (parent == null)
            {
                // A parent is required here because only its ChannelID is kept; the parent's
                // Children list is not changed, so the caller must add the new channel there.
                throw new ArgumentNullException("parent");
            }

            this._channelID = channelID;
            this.ImageUrl = imageUrl;
            this.Url = url;
            this._channelType = ChannelType.None;
            // Reading parent.ChannelID can itself create the parent's id if it was still empty.
            this._parentID = parent.ChannelID;
        }

        /// <summary>
        /// Gets or sets the channel ID.
        /// </summary>
        /// <value>
        /// The channel ID.
        /// </value>
        public Guid ChannelID
        {
            get
            {
                //If being de serialized then an new will not be set therefore generate one
                if (this._channelID == Guid.Empty) 
                {
                    // The id is created the first time it is read, so an empty id is never
                    // returned, and a getter has a side effect. Equality and hashing depend on
                    // this value, so read it before placing the channel in a set or dictionary.
                    this._channelID = Guid.NewGuid();
                }
                
                return this._channelID;
            }
            set
            {
                this._channelID = value;
            }
        }
       

        /// <summary>
        /// Gets or sets the url.
        /// </summary>
        /// <value>
        /// The url.
        /// </value>
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the image URL.
        /// </summary>
        /// <value>
        /// The image URL.
        /// </value>
        public string ImageUrl { get; set; }

        /// <summary>
        /// Gets or sets the posts.
        /// </summary>
        /// <value>
        /// The posts.
        /// </value>
        public List<Post> Posts
        {
            get
            {
                // Created on first read so callers never get a null list; setting null brings back
                // a new empty list on the next read.
                if (this._posts == null)       
                    this._posts = new List<Post>();

                return this._posts;
            }
            set
            {
                this._posts = value;
            }
        }

        /// <summary>
        /// Gets or sets the channel type.
        /// </summary>
        /// <value>
        /// The channel type.
        /// </value>
        public ChannelType ChannelType
        {
            get 
            {
                // None is never returned: an unset type is stored and reported as Feed, so a
                // channel is a feed unless marked Folder.
                if (this._channelType == ChannelType.None)
                    this._channelType = ChannelType.Feed;

                return this._channelType; 
            }
            set 
            {
                this._channelType = value; 
            }
        }

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <value>
        /// The children.
        /// </value>
        public List<Channel> Children
        {
            get
            {         
                // Read only, but the list can be changed; callers add to it directly and it is
                // never null.
                return this._children;
            }
        }

        /// <summary>
        /// Gets or sets the parent ID.
        /// </summary>
        /// <value>
        /// The parent ID.
        /// </value>
        public Guid ParentID
        {
            get
            {
                return this._parentID;
            }
            set
            {
                this._parentID = value;
            }
        }

       

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            //Override to use our own equality
            Channel c = obj as Channel;

            if (c == null)
            {
                return false;
            }

            // Two channels are equal when their ids match, even if title, URL or children differ,
            // so a copy with the same id stands in for the original in lookups.
            return this.ChannelID == c.ChannelID;
        }
          
        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Matches Equals by using only the id; changing ChannelID while the channel sits in a
            // hash set or dictionary makes it unreachable there.
            return this.ChannelID.GetHashCode();
        }
    }
}
