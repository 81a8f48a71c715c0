using System;
using RSSFeedReader.ViewModels;

namespace RSSFeedReader.Controls
{
    /// <summary>
    /// The channel dropped in a tree and the item it was dropped on.
    /// </summary>
    public class MyTreeViewDragEventArgs : EventArgs
    {
        public MyTreeViewDragEventArgs(ChannelViewModel source, object destination)
        {
            Source = source;
            Destination = destination;
        }

        public ChannelViewModel Source { get; private set; }

        public object Destination { get; private set; }
    }
}
