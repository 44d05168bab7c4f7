/*
 * Exposes the framework's current environment and an event raised when that environment changes.
 */
using Selviria.IoM.AppFramework.BLE.Env;

namespace Selviria.IoM.AppFramework.BLE;

public interface IBleFramework
{
    public IBleFrameworkEnvironment Environment { get; }
    public event EventHandler? EnvironmentChanged;
}
