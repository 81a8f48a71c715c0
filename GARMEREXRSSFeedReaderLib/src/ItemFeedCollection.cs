using System;
using System.Collections.ObjectModel;

namespace GARMEREX.RSSFeedReaderLib
{
	/// <summary>
	/// This structure represents the RSS item data for each item in the feed
	/// </summary>
	[Serializable()]
	public class ItemFeedCollection : ObservableCollection<ItemFeed>
	{

	}
}
