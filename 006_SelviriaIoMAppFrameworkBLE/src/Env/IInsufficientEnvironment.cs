using Selviria.IoM.AppFramework.BLE.Precondition.Bluetooth;
using Selviria.IoM.AppFramework.BLE.Precondition.Location;

namespace Selviria.IoM.AppFramework.BLE.Env;

/// <summary>
/// <para>
/// The host system environment insufficient to work with the BLE framework properly
/// </para>
/// </summary>
public interface IInsufficientEnvironment : IBleFrameworkEnvironment
{
    /// <summary>
    /// Representing the underlying BLE adapter (bluetooth stack of the operating system). Performs a regular check in contrast to <see cref="ISufficientEnvironment"/>
    /// </summary>
    public IReadOnlyCollection<IBluetoothInsufficiency> BluetoothStack { get; }

    /// <summary>
    /// Representing the underlying services needed to work with the BLE adapter (location service). Performs a regular check contrast to <see cref="ISufficientEnvironment"/>
    /// </summary>
    public IReadOnlyCollection<ILocationInsufficiency> LocationService { get; }
}
