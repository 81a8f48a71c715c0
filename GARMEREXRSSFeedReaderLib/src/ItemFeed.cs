/*
 * Holds the title, description and link of one downloaded item, serializable with its channel.
 */
using System;

namespace GARMEREX.RSSFeedReaderLib
{
	/// <summary>
	/// One item of a channel feed
	/// </summary>
	[Serializable()]
	public class ItemFeed
	{
		public ItemFeed()
		{
		}

		public ItemFeed(string title, string description, string link)
		{
			Title = title;
			Description = description;
			Link = link;
		}

		public string Title { get; set; }

		public string Description { get; set; }

		public string Link { get; set; }
	}
}
