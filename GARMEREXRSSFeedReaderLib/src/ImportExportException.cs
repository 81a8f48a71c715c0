using System;

namespace GARMEREX.RSSFeedReaderLib
{
	/// <summary>
	/// Error while importing or exporting the settings
	/// </summary>
	public class ImportExportException : Exception
	{
		public ImportExportException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
