namespace Selviria.IoM.AppFramework.BLE.Env;

/// <summary>
/// Represent's the BLE framework state in interaction with its external dependencies (services which form the system, operating system and so on).
/// </summary>
public interface IBleFrameworkEnvironment
{
    /// <summary>
    /// Environment transitions are signalled only from inside the library.
    /// </summary>
    internal void Activated();
    internal void Deactivated();
}
