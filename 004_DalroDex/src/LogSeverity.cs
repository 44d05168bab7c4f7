namespace DalroDex
{
    /// <summary>
    /// Ordered from least to most severe; Logger queues a line when its severity is at or above the
    /// configured one.
    /// </summary>
    public enum LogSeverity
    {
        DEBUG,
        INFO,
        WARN,
        ERROR
    }
}
