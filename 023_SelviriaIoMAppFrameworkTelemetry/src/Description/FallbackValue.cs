namespace Selviria.IoM.AppFramework.Telemetry.Core.Description
{
    /// <summary>
    /// Selects which bound of a value range is used as the fallback, or that the field is sent as
    /// not available (all its bits set).
    /// </summary>
    public enum FallbackValue
    {
        MIN,
        MAX,
        UsedIfNoValuePresent,
    }
}
