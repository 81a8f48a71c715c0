/*
 * Builds fixed sample data for design-time display: a list of five channels named Channel1 to
 * Channel5, each given its own three-item collection. The constructor copies the channels that
 * GetChannels builds into the list itself, so the object is filled as soon as it exists.
 */
namespace GARMEREX.RSSFeedReader
{
    using System.Collections.Generic;

    using  GARMEREX.RSSFeedReaderLib;

    public class ChannelFeedDesignTime : List<ChannelFeed>
    {
        /// <summary>
        /// Parameterless, so the list can be created from markup; all of its content comes from
        /// GetChannels.
        /// </summary>
        public ChannelFeedDesignTime()
        {
            this.AddRange(GetChannels());
        }

        /// <summary>
        /// Returns a fresh collection on each call, so no two channels share one item list; the
        /// three items differ only by title and pass null as the second argument.
        /// </summary>
        private static ItemFeedCollection GetItemFeedsCollection()
        {
            ItemFeedCollection itemFeedCollection = new ItemFeedCollection();

            ItemFeed itemFeed = new ItemFeed("Test1", null, "http://www.nba.com");
            itemFeedCollection.Add(itemFeed);
            itemFeed = new ItemFeed("Test2", null, "http://www.nba.com");
            itemFeedCollection.Add(itemFeed);
            itemFeed = new ItemFeed("Test3",null, "http://www.nba.com");
            itemFeedCollection.Add(itemFeed);

            return itemFeedCollection;
        }

        /// <summary>
        /// Sample data for my design-time display
        /// </summary>
        private static ChannelFeedCollection GetChannels()
        {
            ChannelFeedCollection channelFeed = new ChannelFeedCollection();

            channelFeed.Add(new ChannelFeed("Channel1",null,null,null,null));
            channelFeed.Add(new ChannelFeed("Channel2",null,null,null,null));
            channelFeed.Add(new ChannelFeed("Channel3",null,null,null,null));
            channelFeed.Add(new ChannelFeed("Channel4",null,null,null,null));
            channelFeed.Add(new ChannelFeed("Channel5",null,null,null,null));

            // Item lists are attached after the channels are built, and each channel gets the
            // result of its own call.
            foreach (ChannelFeed channel in channelFeed)
            {
                channel.ItemFeeds = GetItemFeedsCollection();
            }
            
            return channelFeed;
        }
    }
}
