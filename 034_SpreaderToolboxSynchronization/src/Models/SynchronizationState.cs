namespace SpreaderToolbox.Synchronization.Models
{
    /// <summary>
    /// Tells whether a database is missing, outdated, or current.
    /// </summary>
    public enum SynchronizationState
    {
        INITIALIZATION_REQUIRED,
        UPDATE_REQUIRED,
        CURRENT,
        /// <summary>The name the app reads CURRENT under.</summary>
        Success = CURRENT
    }
}
