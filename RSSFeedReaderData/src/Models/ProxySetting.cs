using System.Diagnostics;
namespace RSSFeedReader.Data.Models
{
    /// <summary>
    /// A Model to store the Proxy Information
    /// </summary>
    [DebuggerDisplay("{Address}:{Port}")]
    public class ProxySetting
    {
        /// <summary>
        /// Gets or sets the Address.
        /// </summary>
        /// <value>
        /// The Address.
        /// </value>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the Port.
        /// </summary>
        /// <value>
        /// The Port.
        /// </value>
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the domain.
        /// </summary>
        /// <value>
        /// The domain.
        /// </value>
        public string Domain { get; set; }
    }
}
