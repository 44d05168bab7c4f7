namespace Selviria.IoM.AppFramework.Telemetry.Core.Description
{
    /// <summary>
    /// Selects which bound of a value range is used as the fallback.
    /// </summary>
    public enum FallbackValue
    {
        MIN,
        MAX,
    }
}
