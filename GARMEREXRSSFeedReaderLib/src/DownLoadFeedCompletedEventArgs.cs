using System;

namespace GARMEREX.RSSFeedReaderLib
{
	/// <summary>
	/// EventArgs when download has Completed
	/// </summary>
	public class DownLoadFeedCompletedEventArgs : EventArgs
	{
		/// <summary>
		/// Backs Channels; stays null when the download ended with an error, so handlers should
		/// check Error before reading it.
		/// </summary>
		private ChannelFeedCollection channelData;
		private Exception error;

		/// <summary>
		/// Event args for DownLoad completed event
		/// </summary>
		/// <param name="channelFeedCollection">
		/// Collection of channel feeds. Will be null if there was an error</param>
		/// <param name="error">
		///	Exception object. Will be null if no error has occurred
		/// </param>
		public DownLoadFeedCompletedEventArgs(ChannelFeedCollection channelFeedCollection, Exception error)
		{
			// Both values are stored as given; nothing here enforces that exactly one of them is
			// null.
			Channels = channelFeedCollection;
			Error = error;
		}

		/// <summary>
		/// Collection of channel feeds. Will be null if there was an error
		/// </summary>
		public ChannelFeedCollection Channels
		{
			get { return this.channelData; }
			private set { this.channelData = value; }
		}

		/// <summary>
		/// Exception object. Will be null if no error has occurred
		/// </summary>
		public Exception Error
		{
			// Read-only to handlers because the setter is private; only the constructor assigns
			// it.
			get { return this.error; }
			private set { this.error = value; }
		}
	}
}
