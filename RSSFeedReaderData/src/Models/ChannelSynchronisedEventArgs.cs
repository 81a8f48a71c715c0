using System;
using System.ComponentModel;

namespace RSSFeedReader.Data.Models
{
    /// <summary>
    /// Event Arguments for the SynchroniseChannel(s) event.
    /// </summary>
    public class ChannelSynchronisedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Private member to hold the value for the ChannelSynchronised property.
        /// </summary>
        private Channel _channelSynchronised;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelSynchronisedEventArgs"/> class.
        /// </summary>
        /// <param name="channelSynchronised">The channel synchronised.</param>
        /// <param name="userState">State of the user.</param>
        public ChannelSynchronisedEventArgs(Channel channelSynchronised, object userState)
            : base(null, false, userState)
        {
            // The success constructor has no error and no cancel, so SynchronisedChannel returns
            // this channel.
            this._channelSynchronised = channelSynchronised;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelSynchronisedEventArgs"/> class.
        /// </summary>
        /// <param name="error">Any error that occurred during the asynchronous operation.</param>
        /// <param name="cancelled">A value indicating whether the asynchronous operation was canceled.</param>
        /// <param name="userState">The optional user-supplied state object passed to the <see cref="T:RSSFeedReader.Services.ChannelService.AddChannelCommands" /> method.</param>        
        public ChannelSynchronisedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }


         /// <summary>
        /// Gets the channel synchronised.
        /// </summary>
        /// <value>
        /// The channel synchronised.
        /// </value>
        public Channel SynchronisedChannel
        {
            get
            {
                // When the operation failed or was cancelled this throws instead of returning, so
                // check Error and Cancelled first; the error constructor never sets the channel.
                this.RaiseExceptionIfNecessary();
                return this._channelSynchronised;
            }
        }    
    }
}
