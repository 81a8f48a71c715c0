namespace RSSFeedReader.Services
{
    /// <summary>
    /// Writes a message of a type (information, warning, fatal error) to the log.
    /// </summary>
    public interface ILoggerService
    {
        void LogMessage(string type, string message);
    }
}
