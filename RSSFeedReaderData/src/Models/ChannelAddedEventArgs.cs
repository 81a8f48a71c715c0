using System;
using System.ComponentModel;

namespace RSSFeedReader.Data.Models
{
    /// <summary>
    /// Event arguments for the <see cref="T:RSSFeedReader.Services.ChannelService.AddChannelCompleted"/> event.
    /// </summary>
    public class ChannelAddedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Private member to hold the value for the NewChannel property.
        /// </summary>
        private Channel _newChannel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelAddedEventArgs"/> class.
        /// </summary>
        /// <param name="newChannel">The new channel.</param>
        /// <param name="userState">State of the user.</param>
        public ChannelAddedEventArgs(Channel newChannel, object userState)
            : base(null, false, userState)
        {
            // The success path passes no error and no cancel, so NewChannel returns this value.
            this._newChannel = newChannel;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelAddedEventArgs"/> class.
        /// </summary>
        /// <param name="error">Any error that occurred during the asynchronous operation.</param>
        /// <param name="cancelled">A value indicating whether the asynchronous operation was canceled.</param>
        /// <param name="userState">The optional user-supplied state object passed to the <see cref="T:RSSFeedReader.Services.ChannelService.AddChannelCommands" /> method.</param>        
        public ChannelAddedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }

        /// <summary>
        /// Gets the new channel.
        /// </summary>
        /// <value>
        /// The new channel.
        /// </value>
        public Channel NewChannel
        {
            get
            {
                // Throws the stored error, or an InvalidOperationException if the operation was
                // cancelled, so handlers must check Error and Cancelled before reading NewChannel.
                this.RaiseExceptionIfNecessary();

                // Null when built with the error constructor, which never sets the channel.
                return this._newChannel;
            }
        }
    }
}
