namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Models
{
    /// <summary>
    /// Normalized skThrowingWidth and skThrowingAngle, the unit the monitoring services compare in.
    /// </summary>
    public sealed class Normalized : IMonitoringUnit
    {
    }

    /// <summary>
    /// Measured at the machine: throw distance and throwing angle of the fitted discs at their speed.
    /// </summary>
    public sealed class Raw : IMonitoringUnit
    {
    }

    /// <summary>
    /// Normalized values with the width expressed as its throwing angle equivalent, so both axes
    /// share one scale.
    /// </summary>
    public sealed class ThrowingAngleEquivalent : IMonitoringUnit
    {
    }
}
