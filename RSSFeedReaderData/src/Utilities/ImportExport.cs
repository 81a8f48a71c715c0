namespace RSSFeedReader.Data.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using RSSFeedReader.Data.Models;
    using RSSFeedReader.Resources;

    /// <summary>
    /// Utility class to assist with Importing and Exporting Feeds from OPML files
    /// </summary>
    public static class ImportExport
    {
        /// <summary>
        /// Import Feeds from an OPML file.
        /// </summary>
        /// <param name="file">The file.</param>
        public static void Import(string file)
        {
            //Collection of failed imports
            List<string> failedImports = new List<string>(); 

            //Instance of the Xml
            XElement xml = null;

            //Collection of all outline elements
            IEnumerable<XElement> outlines = null;

            try
            {
                // Any failure from here on, including a missing file, bad XML or a missing body,
                // is wrapped by the catch below.
                xml = XElement.Load(file);

                // A file with no body element gives null, and the next line then throws a
                // NullReferenceException, which is wrapped as an import error.
                xml = xml.Element("body");
                //Check xml is valid OPML, there must be an element
                if (xml.HasElements)
                {
                    //We are only interested in the outline elements under the body element
                    outlines = xml.Elements("outline").ToList();

                    // A top-level outline with an xmlUrl attribute is taken as a feed; any other
                    // outline, even one with no children, is a folder.
                    foreach (XElement outline in outlines)
                    {
                        if (outline.Attribute("xmlUrl") != null)
                        {
                            // Feeds added before a failure stay added; the import does not undo
                            // them.
                            ChannelDataSource.Instance.AddChannel(outline.Attribute("xmlUrl").Value);
                        }
                        else
                        {
                            //Must be a folder element
                            ImportFeed(outline, null);
                        }
                    }
                }
                else
                {
                    // This exception is caught just below and wrapped again, so callers get it as
                    // the InnerException of the general import error.
                    throw new ImportExportException(string.Format(Strings.ImportExport_ImportFileNotValid, file), file);
                }
            }
            catch (Exception ex)
            {
                // Every error, including the not-valid one above, ends up here as one
                // ImportExportException with the cause kept inside.
                throw new ImportExportException(string.Format(Strings.ImportExport_ImportExportException, file), file, ex);
            }
        }

        /// <summary>
        /// Imports the feed.
        /// </summary>
        /// <param name="feed">The feed.</param>
        /// <param name="parentChannel">The parent channel.</param>
        private static void ImportFeed(XElement feed, Channel parentChannel)
        {
            //Check if responding to a recursive call.
            //we are passing the parent channel in the recursive call
            parentChannel = parentChannel == null ? ChannelDataSource.Instance.AddNewFolder(feed.Attribute("title").Value) : parentChannel;
             
            // When the first call passes null, the folder is created from this outline's title;
            // deeper calls reuse the folder passed in.
            foreach (XElement outline in feed.Elements("outline").ToList())
            {
                //Drill down to get all outline feeds
                if (outline.Attribute("xmlUrl") != null)
                {
                    // A child with an xmlUrl attribute is a feed; one without is a folder, empty or not.
                    ChannelDataSource.Instance.AddChannel(outline.Attribute("xmlUrl").Value, parentChannel);
                }
                else
                {
                    //We have a folder
                    var folder = ChannelDataSource.Instance.AddNewFolder(outline.Attribute("title").Value, parentChannel);
                     
                    //Recursive call
                    ImportFeed(outline, folder);
                }
            }
        }

        /// <summary>
        /// Export Feeds to an OPML file.
        /// </summary>
        /// <param name="file">The file.</param>
        public static void Export(string file)
        {
            XElement opml = null;

            try
            {
                //Create the opml element                
                opml = new XElement("opml");

                //Add an attribute for the version
                opml.Add(new XAttribute("version", "1.1"));

                //Add our head element with custom title
                opml.Add(new XElement("head", new XElement("title", "RSS Feeds")));

                //Add our body element which will contain outline element groups for our channels
                opml.Add(new XElement("body"));

                //Iterate each Channel and call recursive function
                foreach (Channel c in ChannelDataSource.Instance.Channels)
                {
                    // Each top-level channel is written under body; folders recurse through their
                    // Children.
                    ExportChildFeeds(c, opml.Element("body"));
                }


                // Save overwrites an existing file; no file is written if an earlier step throws.
                opml.Save(file);
            }
            catch (Exception ex)
            {
                throw new ImportExportException(string.Format(Strings.ImportExport_ImportExportException, file), file, ex);
            }
        }

        /// <summary>
        /// Recursive function to Export Feeds and Folders.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="feed">The feed.</param>
        private static void ExportChildFeeds(Channel channel, XElement feed)
        {
            //Create an new outline element
            XElement outline = new XElement("outline");

            //Add attributes for the text and title
            outline.Add(new XAttribute("text", channel.Title));
            // Title fills both text and title, so a null title makes the XAttribute constructor
            // throw.
            outline.Add(new XAttribute("title", channel.Title));

            //Check we have a feed as all folders aren't added with a type attribute
            if (channel.ChannelType == ChannelType.Feed)
            {
                // Only feeds get type, xmlUrl and htmlUrl; Import tells feeds from folders by
                // the xmlUrl attribute.
                outline.Add(new XAttribute("type", "rss"));
                outline.Add(new XAttribute("xmlUrl", channel.Url));
                outline.Add(new XAttribute("htmlUrl", channel.Link));
                // A null Url or Link makes XAttribute throw, which fails the whole export.
                feed.Add(outline);
            }
            else
            {
                //Must be a folder, recursive call
                feed.Add(outline);

                // A folder with no children is still written as an empty outline, which Import
                // reads back as an empty folder.
                foreach (Channel c in channel.Children)
                {
                    ExportChildFeeds(c, outline);
                }
            }
        }
    }
}
