using System;

namespace RSSFeedReader.Models
{
    /// <summary>
    /// The feeds could not be imported from or exported to File.
    /// </summary>
    public class ImportExportException : Exception
    {
        public ImportExportException(string message, string file)
            : this(message, file, null)
        {
        }

        public ImportExportException(string message, string file, Exception innerException)
            : base(message, innerException)
        {
            File = file;
        }

        public string File { get; private set; }
    }
}
