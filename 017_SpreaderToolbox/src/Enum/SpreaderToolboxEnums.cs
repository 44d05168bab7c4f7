namespace SpreaderToolbox.Enum
{
    public enum FilterType
    {
        /// <summary>
        /// default(FilterType) is ASC.
        /// </summary>
        ASC, DESC
    };

    /// <summary>
    /// default(SyncState) is Finished, so an unset value reads as finished rather than Empty.
    /// </summary>
    public enum SyncState
    {
        Finished,
        FinishedDailyDownload,
        Downloading,
        HiddenDownload,
        Processing,
        Failed,
        NoNetwork,
        Empty
    }

    /// <summary>
    /// Defines types of unit system (Metric or Imperial).
    /// </summary>
    public enum UnitType
    {
        /// <summary>
        /// Metric Unit system. For example: Kilogram
        /// </summary>
        Metric,

        /// <summary>
        /// Imperial Unit system. For example: Pound
        /// </summary>
        Imperial
    }
}
