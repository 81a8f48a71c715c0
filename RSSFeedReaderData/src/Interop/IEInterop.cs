#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Feeds.Interop;
using RSSFeedReader.Data.Models;
using RSSFeedReader.Services;
using RSSFeedReader.Resources;

#endregion

namespace RSSFeedReader.Data.Interop
{
    /// <summary>
    /// Class to handle the interop of parsing Internet Explorers subscribed feeds (going to cry!!)
    /// </summary>
    public static class IEInterop
    {
        /// <summary>
        /// Collection of channels we have imported from IE
        /// </summary>
        private static List<Channel> channels;

        /// <summary>
        /// Uses the Interop library to create a collection of <see cref="Channel"/>
        /// </summary>
        /// <returns>Collection of Channel</returns>
        public static List<Channel> GetIERSSFeeds()
        {
            // The static list is replaced on each call, so a list returned earlier is no longer
            // filled, and concurrent calls share the same field.
            channels = new List<Channel>();  
            FeedsManager manager = new FeedsManagerClass(); 
            IFeedFolder folder = (IFeedFolder)manager.RootFolder;   
            // Level 0 is the root folder: no folder channel is made for it, and its feeds go
            // straight into the result.
            GetFeeds(folder, null,0);   
   
            return channels;  
        }    

        /// <summary>
        /// Recursive function to import IE folders / Feeds
        /// </summary>
        /// <param name="parent">The parent.</param>        
        private static void GetFeeds(IFeedFolder parent, Channel parentChannel,int n)
        {                      
            Channel channel = null;

            // Each subfolder below the root becomes a Folder channel; the root itself does not.
            if (n > 0)
            {
                //create a feed folder
                if (parentChannel != null)
                {
                    channel = new Channel(Guid.NewGuid(), parentChannel, parent.Name, null, null, null, null);
                    channel.ChannelType = ChannelType.Folder;
                    parentChannel.Children.Add(channel);
                    // This repeats the ParentID already set by the constructor, which also does
                    // not add the folder to the parent's Children; that is done just above.
                    channel.ParentID = parentChannel.ChannelID;
                }
                else
                {
                    channel = new Channel(Guid.NewGuid(),parent.Name, null, null, null, null);
                    channel.ChannelType = ChannelType.Folder;
                }
            }

            Channel c = null;
            //check the folder for feeds
            foreach (IFeed feed in parent.Feeds)
            {
                try
                {
                    //Create a instannce of a Channel (our Feed Representation)           
                    if (parentChannel == null)
                    {
                        // Both branches build the same channel; feed.Url fills both Link and Url,
                        // so export writes the same address to xmlUrl and htmlUrl.
                        c = new Channel(Guid.NewGuid(), feed.Name, null, feed.Url, null, feed.Url);
                    }
                    else
                    {
                        c = new Channel(Guid.NewGuid(),feed.Name, null, feed.Url, null, feed.Url);                        
                    }
                    
                    // At the root channel is null, so a root feed goes straight into the result.
                    if (channel != null)
                    {
                        channel.Children.Add(c);
                        c.ParentID = channel.ChannelID;
                    }
                    else
                    {
                        channels.Add(c);
                    }
                }
                catch (Exception ex)
                {
                    // Assumes the running Application implements ILoggerService; if it does not,
                    // logger is null and the log call throws outside this catch.
                    ILoggerService logger = System.Windows.Application.Current as ILoggerService;

                    //Log the error, its not that important to stop process though
                    logger.LogMessage(Strings.LogTypeWarning, "Error getting Channel from IE import."+ ex.Message);
                    continue;
                }
            }

            // Only top-level items are added to the result; nested folders get there through their
            // parent's Children.
            if (parentChannel == null)
            {   
                //We need to ensure we are adding the correct channel.
                // Root-level feeds were added as they were read.
                if (channel != null)
                {
                    channels.Add(channel);
                }
            }               
           
            foreach(IFeedFolder subFolder in parent.Subfolders)
            {
                //Recursive call to handle any subfolders
                GetFeeds(subFolder, channel,n + 1);                
            } 
        }
    }
}
