/*
 * Imports and exports channel addresses as a Channels root holding Channel elements with Title and
 * Uri attributes. Import returns only the Uri values, and any failure in either direction is
 * rethrown as ImportExportException with the file path as its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GARMEREX.RSSFeedReaderLib
{
	/// <summary>
	/// Reads and writes the list of channel addresses as an XML file
	/// </summary>
	public static class ImportExportSettings
	{
		public static List<string> Import(string file)
		{
			try
			{
				// A Channel element without a Uri attribute yields a null entry in the list.
				return XElement.Load(file).Elements("Channel").Select(channel => (string)channel.Attribute("Uri")).ToList();
			}
			catch (Exception ex)
			{
				throw new ImportExportException(file, ex);
			}
		}

		public static bool Export(string file, RSSFeed feeds)
		{
			try
			{
				new XElement("Channels", feeds.Channels.Select(channel => new XElement("Channel",
					new XAttribute("Title", channel.ChannelTitle ?? string.Empty), new XAttribute("Uri", channel.ChannelUri)))).Save(file);
				return true;
			}
			catch (Exception ex)
			{
				throw new ImportExportException(file, ex);
			}
		}
	}
}
