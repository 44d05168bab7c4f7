namespace Selviria.IoM.AppFramework.BLE.Env;

/// <summary>
/// Represents the interface for handling insufficiency in various environmental preconditions like bluetooth or location service and so on  required for BLE framework to function in a valid manner.
/// </summary>
public interface IInsufficiency
{
    /// <summary>
    /// Attempts to resolve the insufficiency by performing specific actions.
    /// </summary>
    public Task< bool > TryToResolve();
}
