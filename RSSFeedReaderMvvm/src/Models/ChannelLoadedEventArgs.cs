/*
 * Carries a channel and its post list to ChannelLoaded and ChannelSynchronised handlers. Both
 * values are set once in the constructor and are read-only to handlers, but the post list itself
 * can still be changed.
 */
using System;
using System.Collections.Generic;

namespace RSSFeedReader.Models
{
    public class ChannelLoadedEventArgs : EventArgs
    {
        private Channel _channel;
        private List<Post> _posts;

        public ChannelLoadedEventArgs(Channel newChannel, List<Post> newPosts)
        {
            NewChannel = newChannel;
            NewPosts = newPosts;
        }

        public Channel NewChannel
        {
            get { return _channel; }
            private set { _channel = value; }
        }

        public List<Post> NewPosts
        {
            get { return _posts; }
            private set { _posts = value; }
        }

    }
}
