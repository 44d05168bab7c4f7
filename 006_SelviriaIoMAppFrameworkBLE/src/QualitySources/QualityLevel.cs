namespace Selviria.IoM.AppFramework.BLE.QualitySources;

/// <summary>
/// This indicates how good the connection to the external adapter and also the data up to this point are
/// </summary>
public enum QualityLevel
{
    /// <summary>
    /// Good to use, do all the functions, no problems with perfect data
    /// </summary>
    GOOD,
    /// <summary>
    /// Usable, but some functions might be limited
    /// </summary>
    SUFFICIENT,
    /// <summary>
    /// Functionality is limited or even outright broken
    /// </summary>
    INSUFFICIENT,
    /// <summary>
    /// Data collection insufficient, which implies the quality of currently
    /// available data. Such state occurs whenever the data is not sufficiently collected.
    /// </summary>
    UNKNOWN
}
