/*
 * Imports feed addresses from an XML file and exports the current ones to another. Import accepts
 * two layouts, picked by the root element name, and passes each address not already present to
 * ChannelDataSource.AddChannel, which loads it in the background. Import therefore returns before
 * those loads finish, and feed failures arrive through the data source's FeedLoadException event
 * instead of here. Export writes the UserFeeds layout, so its output can be imported again. Errors
 * while reading or writing the file reach the caller wrapped in ImportExportException.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System;
using System.Linq;
using RSSFeedReader.Resources;

namespace RSSFeedReader.Models
{

    public static class ImportExport
    {
        public static void Import(string file)
        {
            var urls = new List<string>();
            XElement importDoc = null;

            try
            {
                using (var reader = XmlReader.Create(file, new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null }))
                    importDoc = XElement.Load(reader);
                // Name.ToString gives the local name only when there is no namespace. A root in a
                // namespace renders as {namespace}Feeds and falls through to the invalid-file
                // branch.
                if (importDoc.Name.ToString().Equals("Feeds"))
                {
                    // Feeds layout: the address is the text of each
                    // Channels/ChannelFeed/ChannelUri path directly under the root.
                    urls = importDoc.Elements("Channels").Elements("ChannelFeed").Elements("ChannelUri").Select(item => item.Value).ToList();
                }
                else if(importDoc.Name.ToString().Equals("UserFeeds"))
                {
                    // UserFeeds layout: every Feed element at any depth counts, and its whole text
                    // content is taken as the address.
                    foreach (var item in importDoc.Descendants("Feed").ToList())
                    {
                        urls.Add(item.Value);
                    }
                }
                else
                {
                    // The catch below also catches this exception, so the caller receives it as
                    // the inner exception of the general import error.
                    throw new ImportExportException(string.Format(Strings.ImportExport_ImportFileNotValid, file), file);
                }
                
                
                if(urls.Count > 0)
                {
                    foreach (var item in urls)
                    {
                        // Addresses already in the data source are skipped; each other one starts
                        // its own background load.
                        if(!ChannelDataSource.Instance.ContainsChannel(item))
                            ChannelDataSource.Instance.AddChannel(item);

                    }
                }
            }
            catch (Exception ex)
            {
                throw new ImportExportException(string.Format(Strings.ImportExport_ImportExportException, file), file, ex);
            }

        }

        public static void Export(string file)
        {
            XElement export = null;
            XElement feed;

            var urls = new List<string>();


            // Addresses are copied before the try block, in the list's current order, which
            // becomes the order of the Feed elements.
            ChannelDataSource.Instance.Channels.ForEach((channel) => urls.Add(channel.Url));

            try
            {
                export = new XElement("UserFeeds");
                foreach (var item in urls)
                {
                    feed = new XElement("Feed", item);
                    export.Add(feed);
                }

                // XElement.Save creates the file or overwrites an existing one.
                export.Save(file);

            }
            catch (Exception ex)
            {
                throw new ImportExportException(string.Format(Strings.ImportExport_ImportExportException, file), file, ex);
            }


        }

    }


}
