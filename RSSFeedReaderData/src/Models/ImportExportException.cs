using System;
namespace RSSFeedReader.Data.Models
{
    /// <summary>
    /// Import Export Exception
    /// </summary>
    public class ImportExportException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImportExportException"/> class.
        /// </summary>
        public ImportExportException() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportExportException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="file">The file.</param>
        public ImportExportException(string message,string file)
            : base(message)
        {
            // File keeps the path for the handler even when no inner exception exists, as when the
            // OPML body is empty.
            this.File = file;
        }

          /// <summary>
        /// Initializes a new instance of the <see cref="ImportExportException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="file">The file.</param>
        /// <param name="innerException">The inner exception.</param>
        public ImportExportException(string message, string file, Exception innerException) : base(message, innerException)
        {
            // The inner exception keeps the real cause, such as an XML parse error or a missing
            // attribute, while File names the path involved.
            this.File = file;
        }

        /// <summary>
        /// Gets the File that was being imported/exported when the exception occured.
        /// </summary>
        /// <value>
        /// The File that was being imported/exported when of the exception occured.
        /// </value>
        public string File { get; private set; }
    }
}
