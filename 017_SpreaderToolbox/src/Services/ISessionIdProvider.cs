namespace SpreaderToolbox.Services
{
    /// <summary>
    /// Provides session IDs from current running program instance.
    ///
    /// It is guaranteed single threaded access (e.g. unique ordered IDs). Provided IDs are NOT stored persistently.
    /// </summary>
    public interface ISessionIdProvider
    {
        /// <summary>
        /// Provide new ID by accessing the property value.
        /// </summary>
        string SessionId { get; }
    }
}
