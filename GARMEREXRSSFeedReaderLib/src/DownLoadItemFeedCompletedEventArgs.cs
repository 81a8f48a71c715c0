using System;

namespace GARMEREX.RSSFeedReaderLib
{
	/// <summary>
	/// EventArgs when the items of a channel are downloaded
	/// </summary>
	public class DownLoadItemFeedCompletedEventArgs : EventArgs
	{
		public DownLoadItemFeedCompletedEventArgs(ChannelFeed channel, ItemFeedCollection itemFeeds, Exception error)
		{
			Channel = channel;
			ItemFeeds = itemFeeds;
			Error = error;
			ChannelUri = channel.ChannelUri;
		}

		public ChannelFeed Channel { get; private set; }

		/// <summary>
		/// Items downloaded. Will be null if there was an error
		/// </summary>
		public ItemFeedCollection ItemFeeds { get; private set; }

		public Exception Error { get; private set; }

		public string ChannelUri { get; private set; }
	}
}
