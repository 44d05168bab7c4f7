namespace Selviria.IoM.AppFramework.BLE.Env;

/// <summary>
/// The environment while bluetooth or location service is not usable; it only lists what is
/// missing, so nothing is activated or deactivated with it.
/// </summary>
internal sealed class InsufficientEnvironment : IInsufficientEnvironment
{
    public InsufficientEnvironment(IReadOnlyCollection<IBluetoothInsufficiency> bluetoothStack, IReadOnlyCollection<ILocationInsufficiency> locationService)
    {
        BluetoothStack = bluetoothStack;
        LocationService = locationService;
    }

    public IReadOnlyCollection<IBluetoothInsufficiency> BluetoothStack { get; }

    public IReadOnlyCollection<ILocationInsufficiency> LocationService { get; }

    void IBleFrameworkEnvironment.Activated()
    {
    }

    void IBleFrameworkEnvironment.Deactivated()
    {
    }
}
