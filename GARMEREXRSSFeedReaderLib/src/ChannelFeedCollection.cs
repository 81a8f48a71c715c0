using System;
using System.Collections.ObjectModel;

namespace GARMEREX.RSSFeedReaderLib
{
	/// <summary>
	/// This structure represents the channel data
	/// </summary>
	[Serializable()]
	public class ChannelFeedCollection : ObservableCollection<ChannelFeed>
	{
	}
}
