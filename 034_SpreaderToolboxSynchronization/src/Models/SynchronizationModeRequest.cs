namespace SpreaderToolbox.Synchronization.Models
{
    /// <summary>
    /// Stored as a byte, so values must stay in the range 0 to 255.
    /// </summary>
    public enum SynchronizationModeRequest : byte
    {
        INCREMENTAL = 0,
        FULL = 1
    }
}
