namespace SpreaderToolbox.ArgusXTOnline.Communication.Models;

/// <summary>
/// Byte-backed, and NONE is 0, so default(AnomalyValue) equals NONE.
/// </summary>
public enum AnomalyValue : byte
{
    NONE,
    TEMPORARY,
    PERMANENT,
    INACTIVE,

    /// <summary>
    /// The names the signal table of the spreader gives the bounds of the anomaly field: nothing
    /// to warn of, and the permanent anomaly of an uneven spread pattern.
    /// </summary>
    IgnoreAnomalyWarning = NONE,
    AnomalyFromUnevenSpread = PERMANENT
}
