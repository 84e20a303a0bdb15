namespace Vellara.LogServices
{
    /// <summary>
    /// Severity of a log event.
    /// </summary>
    public enum LogLevel
    {
        Error,
        Warning,
        Info
    }
}
