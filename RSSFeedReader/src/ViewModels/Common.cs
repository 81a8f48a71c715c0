using System;
using System.Collections.Generic;
using System.Linq;

namespace RSSFeedReader.ViewModels
{
    /// <summary>
    /// Helpers shared by the view models.
    /// </summary>
    public static class Common
    {
        /// <summary>Finds the view model of a channel in a tree of view models, or null.</summary>
        public static ChannelViewModel FindChannelViewModelById(Guid id, List<ChannelViewModel> channels)
        {
            foreach (var channel in channels)
            {
                if (channel.ChannelID == id)
                    return channel;
                var found = FindChannelViewModelById(id, channel.Children.ToList());
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
