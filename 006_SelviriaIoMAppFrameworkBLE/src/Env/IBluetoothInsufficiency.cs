namespace Selviria.IoM.AppFramework.BLE.Env;

/// <summary>
/// A shortcoming of the operating system's bluetooth stack (disabled, unauthorized, unavailable).
/// </summary>
public interface IBluetoothInsufficiency : IInsufficiency
{
}
