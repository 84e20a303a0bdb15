namespace Vellara.LogServices
{
    /// <summary>
    /// One message of an audit or migration log, with its severity.
    /// </summary>
    public class LogEvent
    {
        public LogEvent(string message, LogLevel level)
        {
            Message = message;
            Level = level;
        }

        public string Message { get; }

        public LogLevel Level { get; }
    }
}
