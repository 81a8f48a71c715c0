/*
 * Holds one channel's title, site link, description, feed address and item collection. Only
 * replacing the whole item collection raises PropertyChanged; the text properties raise nothing
 * when set.
 */
using System;
using System.ComponentModel;

namespace GARMEREX.RSSFeedReaderLib
{
	/// <summary>
	/// A channel feed: its title, website, description, feed address and items
	/// </summary>
	[Serializable()]
	public class ChannelFeed : INotifyPropertyChanged
	{
		private ItemFeedCollection itemFeeds = new ItemFeedCollection();

		public ChannelFeed()
		{
		}

		public ChannelFeed(string channelTitle, string channelLink, string channelDescription, string channelUri, ItemFeedCollection itemFeedCollection)
		{
			ChannelTitle = channelTitle;
			ChannelLink = channelLink;
			ChannelDescription = channelDescription;
			ChannelUri = channelUri;
			// A null collection keeps the empty one created at the field, and the ItemFeeds setter
			// does the same, so ItemFeeds is never null.
			if (itemFeedCollection != null)
				itemFeeds = itemFeedCollection;
		}

		public string ChannelTitle { get; set; }

		public string ChannelLink { get; set; }

		public string ChannelDescription { get; set; }

		/// <summary>
		/// Address of the RSS document
		/// </summary>
		public string ChannelUri { get; set; }

		public ItemFeedCollection ItemFeeds
		{
			get { return itemFeeds; }
			set
			{
				itemFeeds = value ?? new ItemFeedCollection();
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("ItemFeeds"));
			}
		}

		/// <summary>
		/// The event's backing field is left out of binary serialization, so subscribers are not
		/// serialized with the channel.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
	}
}
