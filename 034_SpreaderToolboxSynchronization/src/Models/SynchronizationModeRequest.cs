namespace SpreaderToolbox.Synchronization.Models
{
    /// <summary>
    /// Stored as a byte, so values must stay in the range 0 to 255.
    /// </summary>
    public enum SynchronizationModeRequest : byte
    {
        INCREMENTAL = 0,
        FULL = 1,

        // The names the app and the diary synchronization request these under

        /// <summary>The app's default request: what changed since the last synchronization.</summary>
        Normal = INCREMENTAL,
        /// <summary>A first, complete synchronization.</summary>
        Initial = FULL,
        /// <summary>Fetch everything again, e.g. when local data is missing.</summary>
        Pull = FULL,
        /// <summary>Synchronize everything now, e.g. after the user's countries changed.</summary>
        DirectSync = FULL,
        /// <summary>A forced, profiled synchronization.</summary>
        Debug = FULL
    }
}
