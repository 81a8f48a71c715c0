/*
 * Keeps a collection of downloaded channels, saves and loads it as XML, and downloads feeds on
 * BackgroundWorker threads. DownLoadFeed and DownLoadChannelItemFeeds both parse through
 * ReadChannel in DoWork. In RunWorkerCompleted they add the channel or pass the items on, then
 * raise their completed event with either the result or the error. Channels changes only on that
 * completed path.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace GARMEREX.RSSFeedReaderLib
{
	public delegate void DownLoadFeedCompletedEventHandler(DownLoadFeedCompletedEventArgs e);

	public delegate void DownLoadItemFeedCompletedEventHandler(DownLoadItemFeedCompletedEventArgs e);

	/// <summary>
	/// Downloads RSS channels and their items in the background and keeps the channel list
	/// </summary>
	public class RSSFeed
	{
		private ChannelFeedCollection channels = new ChannelFeedCollection();

		public event DownLoadFeedCompletedEventHandler DownLoadFeedCompleted;

		public event DownLoadItemFeedCompletedEventHandler DownLoadItemFeedCompleted;

		public ChannelFeedCollection Channels
		{
			get { return channels; }
		}

		/// <summary>
		/// The file holding the channels: GARMEREX_RSSFEEDREADER_DATA, else the user's application data
		/// </summary>
		private static string DataFile
		{
			get
			{
				// When the environment variable is set it replaces the application-data folder;
				// Channels.xml is appended either way.
				return Path.Combine(Environment.GetEnvironmentVariable("GARMEREX_RSSFEEDREADER_DATA")
					?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GARMEREX RSS Feed Reader"), "Channels.xml");
			}
		}

		public static Uri ConvertToUri(string uri)
		{
			Uri result;
			return Uri.TryCreate(uri, UriKind.Absolute, out result) ? result : null;
		}

		public bool IsChannelFeedInCollection(string channelUri)
		{
			// Letter case is ignored, so two addresses that differ only in case count as the same
			// channel.
			return channels.Any(channel => string.Equals(channel.ChannelUri, channelUri, StringComparison.OrdinalIgnoreCase));
		}

		public void Load()
		{
			// With no saved file the current collection stays as it is.
			if (!File.Exists(DataFile))
				return;
			using (var stream = File.OpenRead(DataFile))
				channels = (ChannelFeedCollection)new XmlSerializer(typeof(ChannelFeedCollection)).Deserialize(stream);
		}

		public void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(DataFile));
			using (var stream = File.Create(DataFile))
				new XmlSerializer(typeof(ChannelFeedCollection)).Serialize(stream, channels);
		}

		/// <summary>
		/// Removes the items with the given title, such as the placeholder shown while reloading
		/// </summary>
		public void CleanFeedItems(string title)
		{
			// ToList takes the matching items first, because removing from a collection while
			// enumerating it throws.
			foreach (ChannelFeed channel in channels)
				foreach (ItemFeed item in channel.ItemFeeds.Where(item => item.Title == title).ToList())
					channel.ItemFeeds.Remove(item);
		}

		/// <summary>
		/// Downloads a channel and its items, adds it to Channels and raises DownLoadFeedCompleted
		/// </summary>
		public void DownLoadFeed(Uri channelUri)
		{
			var worker = new BackgroundWorker();
			// A null address throws inside DoWork, so it reaches the completed handler as e.Error
			// instead of the calling thread.
			worker.DoWork += (s, e) => e.Result = ReadChannel((channelUri ?? throw new UriFormatException()).OriginalString);
			worker.RunWorkerCompleted += (s, e) =>
			{
				// On error nothing is added, and the event gets null instead of the channel
				// collection.
				if (e.Error == null)
					channels.Add((ChannelFeed)e.Result);
				if (DownLoadFeedCompleted != null)
					DownLoadFeedCompleted(new DownLoadFeedCompletedEventArgs(e.Error == null ? channels : null, e.Error));
			};
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Downloads the items of a channel again and raises DownLoadItemFeedCompleted
		/// </summary>
		public void DownLoadChannelItemFeeds(ChannelFeed channel)
		{
			var worker = new BackgroundWorker();
			// Only the items of the new download are passed on; the channel passed in is not
			// changed here.
			worker.DoWork += (s, e) => e.Result = ReadChannel(channel.ChannelUri).ItemFeeds;
			worker.RunWorkerCompleted += (s, e) =>
			{
				if (DownLoadItemFeedCompleted != null)
					DownLoadItemFeedCompleted(new DownLoadItemFeedCompletedEventArgs(channel,
						e.Error == null ? (ItemFeedCollection)e.Result : null, e.Error));
			};
			worker.RunWorkerAsync();
		}

		private static ChannelFeed ReadChannel(string channelUri)
		{
			try
			{
				XElement rss;
				// DTDs are ignored rather than rejected, so documents that declare one still
				// parse.
				using (var reader = XmlReader.Create(channelUri, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
					rss = XElement.Load(reader);
				// First throws when no channel element exists; like any failure here, it is
				// wrapped in an Exception whose message is the address.
				var channel = rss.Descendants("channel").First();
				var items = new ItemFeedCollection();
				foreach (var item in rss.Descendants("item"))
					items.Add(new ItemFeed((string)item.Element("title"), (string)item.Element("description"), (string)item.Element("link")));
				return new ChannelFeed((string)channel.Element("title"), (string)channel.Element("link"),
					(string)channel.Element("description"), channelUri, items);
			}
			catch (Exception ex)
			{
				throw new Exception(channelUri, ex);
			}
		}
	}
}
